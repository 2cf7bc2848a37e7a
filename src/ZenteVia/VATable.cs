/*
 * Row for a stored message with its text and entry date; IsSent is true only when Sent is exactly
 * 1, and any other value counts as unsent.
 */
using System.Reflection;
using ZenteVia.Properties;

namespace ZenteVia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = false)]
    class VATable
    {
        public int Id { get; set; }
        public string Message { get; set; }
        public int Sent { get; set; }

        public long EntryDate { get; set; }

        public bool IsSent()
        {
            return Sent == 1;
        }
    }
}
