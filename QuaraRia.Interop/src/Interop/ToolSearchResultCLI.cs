namespace Mastercam.IO.Interop
{
    /// <summary>A tool of the tool library found by the tool search. ToolNum 0: no tool.</summary>
    public class ToolSearchResultCLI
    {
        public int ToolNum;
        public string ToolName = "";
        public string ToolType = "";
        public int ToolTypeNum;
        public double TlDiam;
        public bool IsAssembly;
        public double ThreadPitch;
        public double ThreadLead;
    }
}
