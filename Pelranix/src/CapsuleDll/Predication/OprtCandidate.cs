/*
 * Holds three public string fields, code, name and macro, with no logic or checks.
 */
using System.Windows.Forms;

namespace Pelranix.CapsuleDll.Predication
{
    public class OprtCandidate
    {
        public string code;
        public string name;
        public string macro;
    }
}
