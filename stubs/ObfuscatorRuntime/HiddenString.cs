// Stand-in for the obfuscator's runtime. It DECODES NOTHING: the program's strings hidden by the
// obfuscator stay hidden. Each lookup answers a marker made of the number only, "<hidden:N>", which
// carries no text of the program; distinct numbers give distinct markers.
namespace ObfuscatorRuntime
{
    internal static class HiddenString
    {
        public static string Marker(int id)
        {
            return "<hidden:" + id + ">";
        }
    }
}
