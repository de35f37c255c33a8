using System.Drawing;

namespace Garlario.At.XFluor.Core
{
    /// <summary>
    /// A simple class that represents a (labeled) well.
    /// <para>Property Name is a Xfluor well address e.g. A1 or AA4, aso </para>
    /// <para>Note: the first column ist column 0 and the first row ist row 0 (so A1 would have row 0 and column 0)</para>
    /// </summary>
    public class SimpleWell
    {
        /// <summary>
        /// Row and column are zero-based; the name shows the column one-based.
        /// </summary>
        private readonly int m_iRow;
        private readonly int m_iColumn;
        private bool m_bSelected;
        private string m_sName;
        private Color m_oColorUnselected = Color.Wheat;
        private Color m_oColorSelected = Color.BlueViolet;

        /// <summary>
        /// Row Addres
        /// </summary>
        public int Row { get { return m_iRow; } }
        /// <summary>
        /// Column Address
        /// </summary>
        public int Column { get { return m_iColumn; } }

        /// <summary>
        /// Xfluor Well Address
        /// </summary>
        public string Name { get { return m_sName; } }

        /// <summary>
        /// Normal Color (if not selected), the default value is Color.Wheat
        /// </summary>
        public System.Drawing.Color ColorUnselected { get => m_oColorUnselected; set => m_oColorUnselected = value; }
        /// <summary>
        /// Color if selected, the default value is Color.BlueViolet
        /// </summary>
        public System.Drawing.Color ColorSelected { get => m_oColorSelected; set => m_oColorSelected = value; }
        /// <summary>
        /// Current Selection Status
        /// </summary>
        public bool Selected { get => m_bSelected; internal set => m_bSelected = value; }

        /// <summary>
        /// Create a new instance of SimpleWell and set its name
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        public SimpleWell(int row, int col)
        {
            m_iRow = row;
            m_iColumn = col;
            // Row letters follow spreadsheet style: 0 gives A, 25 gives Z, 26 gives AA, 27 gives
            // AB.
            var alphabet = new[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
            var letter = string.Empty;
            do
            {
                letter = alphabet[row % 26] + letter;
                // Subtracting one after dividing makes the letters bijective base 26; e.g. row 26
                // yields "A" then row 0 yields "A" again, giving "AA".
                row = row / 26 - 1;
            } while (row >= 0);

            // E.g. row 0, column 0 gives "A1"; row 7, column 11 gives "H12".
            m_sName = letter + (col + 1);
        }

        /// <summary>
        /// Return Name of Well
        /// </summary>
        /// <returns>String</returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
