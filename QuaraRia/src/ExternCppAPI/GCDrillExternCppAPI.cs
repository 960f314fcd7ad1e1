using System;
using System.IO;
using System.Text;
using Mastercam.IO;
using Mastercam.Tables;
using QuaraRia.Models;
using QuaraRia.ViewModels;

namespace QuaraRia.ExternCppAPI
{
    /// <summary>
    /// ネイティブ側の処理(ホストの部品、Opライブラリ、ツールパス作成)
    /// </summary>
    public static class GCDrillExternCppAPI
    {
        /// <summary>
        /// Writes the open part's file name, without folder and extension, into sb; at most
        /// capacity - 1 characters, as a native buffer keeps one for its terminator. No part gives
        /// an empty name.
        /// </summary>
        public static void GetMcamPartFileNameW(int capacity, StringBuilder sb)
        {
            string name = Path.GetFileNameWithoutExtension(FileManager.CurrentFileName ?? string.Empty);
            sb.Clear();
            sb.Append(name.Length < capacity ? name : name.Substring(0, Math.Max(0, capacity - 1)));
        }

        // GetOpLibraryTpCount で読んだOpライブラリ(GetOpLibraryTpInfomation が番号で参照する)
        private static OperationLibrary loadedOpLibrary = new OperationLibrary();

        /// <summary>
        /// Loads the operation library and gives its number of toolpaths; a file that can't be
        /// read gives 0.
        /// </summary>
        public static void GetOpLibraryTpCount(string opLibPath, out int count)
        {
            try
            {
                loadedOpLibrary = OperationLibrary.Load(opLibPath);
            }
            catch (Exception)
            {
                loadedOpLibrary = new OperationLibrary();
            }
            count = loadedOpLibrary.Operations.Count;
        }

        /// <summary>
        /// Fills opLibInfo from the toolpath at index of the library GetOpLibraryTpCount loaded.
        /// </summary>
        public static void GetOpLibraryTpInfomation(int index, OpLibInfo opLibInfo)
        {
            LibraryOperation op = loadedOpLibrary.Operations[index];
            opLibInfo.OpId = op.OpId;
            opLibInfo.GroupId = op.GroupId;
            opLibInfo.GroupName = op.GroupName;
            opLibInfo.ToolTypeNum = op.ToolType;
            opLibInfo.CycleTypeNum = op.CycleType;
        }

        /// <summary>Sets a face's colour in the open part and marks it changed; unknown faces are skipped.</summary>
        public static void ChangeSolidFaceColor(int face, int color)
        {
            FileManager.SetFaceColor(face, color);
        }

        public static void RebuildMcamGraphics()
        {
            GraphicsManager.Repaint();
        }

        /// <summary>
        /// Adds every operation of the list the toolpath preview saved for the open part, then
        /// deletes the list so that it is added once; no saved list adds nothing.
        /// </summary>
        public static void CreateToolPathfromJson()
        {
            TpOperationList tpOpList = new TpOperationList();
            string jsonPath = GCDrillExpressGetFilePath.JsonTpOperationPath();
            if (jsonPath == string.Empty || !GCDrillImportJson.ImpJsonGeneric(jsonPath, ref tpOpList) || tpOpList == null) return;
            foreach (TpOperationAssign tpOpAssgn in tpOpList.OperationList)
                CreateTpOperationModel.CreateToolPathHoleOperation(tpOpAssgn);
            File.Delete(jsonPath);
        }

        /// <summary>Saves the open part with its new operations and opens it again.</summary>
        public static void OpenCreatedToolPathFile()
        {
            string partFile = FileManager.CurrentFileName;
            if (FileManager.Save()) FileManager.Open(partFile);
        }
    }
}
