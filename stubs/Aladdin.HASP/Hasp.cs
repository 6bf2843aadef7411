// Stand-in for the HASP dongle API: no dongle is ever present, so every login and file access is refused.
namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk,
        KeyNotFound
    }

    public enum HaspFileId
    {
        ReadOnly
    }

    public class HaspFeature
    {
        /// <summary>
        /// The feature number is ignored; the real HaspFeature keeps it as the feature a login is
        /// made for.
        /// </summary>
        public HaspFeature(int feature)
        {
        }

        public static HaspFeature Default
        {
            get { return new HaspFeature(0); }
        }
    }

    public class Hasp
    {
        public Hasp()
        {
        }

        public Hasp(HaspFeature feature)
        {
        }

        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.KeyNotFound;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.KeyNotFound;
        }

        public bool IsValid()
        {
            return false;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }
    }

    public class HaspFile
    {
        public HaspStatus FileSize(ref int size)
        {
            size = 0;
            return HaspStatus.KeyNotFound;
        }
    }
}
