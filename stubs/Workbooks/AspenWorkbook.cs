// Stand-in for the workbook library's workbook object behind IAspenWorkbook: wraps an NPOI workbook.
using System.IO;
using NPOI.SS.UserModel;

namespace Belnelia.SupplyChain.PIMS
{
    internal class AspenWorkbook : IAspenWorkbook
    {
        private readonly IWorkbook m_Book;
        private readonly bool m_bCreate;

        internal AspenWorkbook(IWorkbook book, bool create)
        {
            m_Book = book;
            m_bCreate = create;
        }

        internal IWorkbook Book
        {
            get { return m_Book; }
        }

        public IAspenSheet getAspenSheet(string name)
        {
            for (int i = 0; i < m_Book.NumberOfSheets; i++)
            {
                if (string.Equals(m_Book.GetSheetName(i), name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return new AspenSheet(m_Book.GetSheetAt(i));
                }
            }
            return m_bCreate ? new AspenSheet(m_Book.CreateSheet(name)) : null;
        }

        public void Save(string file)
        {
            using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                m_Book.Write(stream);
            }
        }

        public string[] SheetNames
        {
            get
            {
                string[] names = new string[m_Book.NumberOfSheets];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = m_Book.GetSheetName(i);
                }
                return names;
            }
        }
    }
}
