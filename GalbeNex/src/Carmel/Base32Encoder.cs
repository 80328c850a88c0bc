using System.Text;

namespace GalbeNex.Carmel
{
    /// <summary>
    /// Base32 (RFC 4648 alphabet, '=' padding) of a string's UTF-8 bytes, for the launch context
    /// in the app's URL.
    /// </summary>
    public static class Base32Encoder
    {
        /// <summary>
        /// Holds only RFC 4648 characters, so the output needs no further escaping as a URL path
        /// segment.
        /// </summary>
        private const string ALPHABET = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string Encode(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            StringBuilder encoded = new StringBuilder();
            int buffer = 0;
            int bits = 0;
            foreach (byte b in bytes)
            {
                // Older bits shift off the top of the int unheeded; only the low bits, at most 12,
                // are ever read.
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    encoded.Append(ALPHABET[(buffer >> bits) & 31]);
                }
            }
            if (bits > 0)
            {
                // The leftover 1 to 4 bits are zero-filled on the right to make one last
                // character.
                encoded.Append(ALPHABET[(buffer << (5 - bits)) & 31]);
            }
            // Pads to a multiple of 8 characters, e.g. one byte gives 2 characters then 6 '='.
            while (encoded.Length % 8 != 0)
            {
                encoded.Append('=');
            }
            return encoded.ToString();
        }
    }
}
