// Stand-in for GlossaryLibrary.OlyDataEscCodeCnv (outside code, maker's string-table library): the
// glossary texts of OlyDataKeep with their escape codes (\n, \r, \t, \\) turned into characters.
// Written from its callers.
using System.Text;

namespace GlossaryLibrary
{
    public class OlyDataEscCodeCnv : OlyDataKeep
    {
        public override string GetDataString(int id)
        {
            string text = base.GetDataString(id);
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char n = text[i + 1];
                    string s = n == 'n' ? "\n" : n == 'r' ? "\r" : n == 't' ? "\t" : n == '\\' ? "\\" : null;
                    if (s != null)
                    {
                        sb.Append(s);
                        i++;
                        continue;
                    }
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
