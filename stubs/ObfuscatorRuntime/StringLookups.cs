// Stand-in for the obfuscator's string lookups, under the names the program calls. They decode
// nothing and return the marker "<hidden:N>" (see HiddenString.cs), never the hidden text.
using ObfuscatorRuntime;

namespace IXTATIX.Client.Common
{
    public static class vJiGl01UUJfXfNWas3
    {
        public static class DyyVDbaRvM1YfIq9il
        {
            public static string KX0HrYNeb(int id)
            {
                return HiddenString.Marker(id);
            }
        }
    }
}

namespace IXTATIX.Client
{
    public static class JosKu4qEqZhw2hJFzJP
    {
        public static object xM3Wjduh7g2mr8N7Xsb(int id)
        {
            return HiddenString.Marker(id);
        }
    }
}

namespace cH8IXcwQY4Peh2qpAn
{
    public static class xrUtBVoaXtCT6B0w6a
    {
        // The obfuscator's initializer loads its string table; the stand-in has no table to load.
        public static void zwLOo2nzDS36B()
        {
        }
    }
}

namespace IXTATIX.Client.Profile
{
    // The program's numbered text table (Config.GetString(2896) in BraviViaConfirmSBViewModel): its
    // texts are not in the tree, so like the lookups above it answers the marker, never a text.
    public static class Config
    {
        public static string GetString(int id)
        {
            return HiddenString.Marker(id);
        }
    }
}
