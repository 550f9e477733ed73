/*
 * Bundles a name, a jagged array of string rows and an IInstrument, each with a plain getter and
 * setter.
 */
namespace Positions {
    public partial class TableDescriptor
    {
        private string name;

        private string[][] rows;

        private IInstrument jrk;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// The setter keeps the caller's array itself, so later changes to that array show here,
        /// and inner rows may differ in length.
        /// </summary>
        public string[][] Rows
        {
            get
            {
                return this.rows;
            }
            set
            {
                this.rows = value;
            }
        }

        /// <summary>
        /// Exposed as Category but backed by jrk.
        /// </summary>
        public IInstrument Category
        {
            get
            {
                return this.jrk;
            }
            set
            {
                this.jrk = value;
            }
        }
    }
}
