/*
 * Holds one string in a private field and exposes it through a plain read-write property with no
 * checks.
 */
namespace SelveVik
{
    internal class PropertyGridTest
    {
        private string blah;

        public string Blah
        {
            get
            {
                return this.blah;
            }
            set
            {
                this.blah = value;
            }
        }
    }
}
