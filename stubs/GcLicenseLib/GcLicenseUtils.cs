// Stand-in for the maker's licence library, which can't be had. It always refuses: whatever file,
// serial number or setting it is given, the licence is reported invalid.
namespace QuaraRia.GcLicenseLib
{
    public static class GcLicenseUtils
    {
        /// <summary>Error code of a refused licence.</summary>
        public const int LicenseRefused = -1;

        public static bool GetLicenseInfo(string licFileName, int licenseType, int userConfigID, ref int licenseStatus,
            int serialNumber, ref int errorCode, ref int validDay, ref int restDay, ref int holesNum,
            ref int extraInfo1, ref int extraInfo2, ref string magicCode, string option, int optionValue)
        {
            licenseStatus = 0;
            errorCode = LicenseRefused;
            validDay = 0;
            restDay = 0;
            holesNum = 0;
            return false;
        }
    }
}
