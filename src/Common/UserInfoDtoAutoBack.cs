/*
 * Carries thirteen string values, each read and written through a property whose getter and setter
 * only return or assign one private backing field. Nothing validates, trims or relates the values,
 * so null, empty and duplicate strings are stored exactly as given. A fresh instance has every
 * property null. No member depends on another, so properties can be set in any order.
 */
using System.Runtime.CompilerServices;
using System.ServiceModel.Web;

namespace IXTATIX.Client.Common
{
    public class UserInfoDtoAutoBack
    {
        private string userNameValue;
        public string userName
        {
            // NoInlining stops the JIT from inlining this accessor, so each read and write stays a
            // real method call; every accessor in the class carries the same attribute.
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return userNameValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { userNameValue = value; }
        }

        /// <summary>
        /// Stored as a plain string field, so the value stays held by the instance as set until the
        /// property is reassigned or the instance is dropped.
        /// </summary>
        private string passwordValue;
        public string password
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return passwordValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { passwordValue = value; }
        }

        /// <summary>
        /// Kept in its own field apart from password; setting one never changes the other.
        /// </summary>
        private string newPasswordValue;
        public string newPassword
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return newPasswordValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { newPasswordValue = value; }
        }

        private string emailValue;
        public string email
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return emailValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { emailValue = value; }
        }

        private string nsrdjNoValue;
        public string nsrdjNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return nsrdjNoValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { nsrdjNoValue = value; }
        }

        private string swcodeValue;
        public string swcode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return swcodeValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { swcodeValue = value; }
        }

        private string qyfrValue;
        public string qyfr
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return qyfrValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { qyfrValue = value; }
        }

        private string accNoValue;
        public string accNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return accNoValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { accNoValue = value; }
        }

        /// <summary>
        /// Differs from SHXY_NO on UserInfoDto only by letter case; C# names are case-sensitive, so
        /// these are distinct members, and nothing here copies one into the other.
        /// </summary>
        private string shxyNoValue;
        public string shxyNo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return shxyNoValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { shxyNoValue = value; }
        }

        private string codeValue;
        public string code
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return codeValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { codeValue = value; }
        }

        private string oldCpCodeValue;
        public string oldCpCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return oldCpCodeValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { oldCpCodeValue = value; }
        }

        /// <summary>
        /// Typed as string like every other member, so any structure in its value is left to
        /// callers to encode and read.
        /// </summary>
        private string uploadValue;
        public string upload
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return uploadValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { uploadValue = value; }
        }

        private string qylxValue;
        public string qylx
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return qylxValue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { qylxValue = value; }
        }
    }
}
