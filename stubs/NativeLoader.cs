// Stand-in for the obfuscator's string table (Runtime.Native.NativeLoader).
// The hidden strings stay hidden: each id answers an opaque token, never a text.
namespace Runtime.Native
{
    public static class NativeLoader
    {
        public static string ResolveEncryptedString(int id)
        {
            return "#" + id;
        }
    }
}
