/*
 * Holds two strings, SHXY_NO and FOLDER, each in its own private field. The getter returns exactly
 * what the setter stored, with no checks, so null or empty values pass through unchanged.
 */
using System.Runtime.CompilerServices;
using System.ServiceModel.Web;

namespace IXTATIX.Client.Common
{
    public class UserInfoDto
    {
        private string shxyNo;
        public string SHXY_NO
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return shxyNo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { shxyNo = value; }
        }

        private string folder;
        public string FOLDER
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return folder; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { folder = value; }
        }
    }
}
