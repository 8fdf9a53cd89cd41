/*
 * Holds nine settable string properties, without defaults, parsing or validation.
 */
namespace IXTATIX.Client.Common
{
    public class UserInfoPostRes
    {
        public string hgdm { get; set; }
        public string shxydm { get; set; }
        public string nsrsbh { get; set; }
        public string qymc { get; set; }
        public string qylx { get; set; }
        public string mobile { get; set; }
        public string userguid { get; set; }
        public string swcode { get; set; }
        /// <summary>
        /// Matches Pzxx.qyId in name and string type, so it copies across without conversion.
        /// </summary>
        public string qyId { get; set; }

    }
}
