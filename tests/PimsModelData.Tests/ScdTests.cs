using Belnelia.SupplyChain.PIMS.ManagedXLP;
using Belnelia.SupplyChain.PIMS.PimsModelData.AODataServer.Callback;
using Xunit;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Tests
{
    /// <summary>
    /// The crude-distillation (SCD) steps on tests/ScdModel: tests/TestModel plus the SCD tables
    /// MICROCUT, ATMDISTL and NCRDCUTS (Scd.xlsx), with XNLP_ShortcutDistlOn set.
    /// </summary>
    public class ScdTests
    {
        [Fact]
        public void GenerateModel_PutsTheScdModelOfTheScdTablesInTheMatrix()
        {
            using (ServiceSession s = new ServiceSession(true, "ScdModel").Loaded())
            {
                GenerateModelEndedEventArgs ended = s.Run(() => s.Service.GenerateModelAsync(new string[0], 1)).GenerateModelArgs;
                XLPManager xlp = s.Model.pXLP;

                Assert.False(ended.GenerateError, ended.ErrorMessage + " " + string.Join(" | ", s.Errors));
                Assert.NotNull(s.Model.SCDModel);
                // The crude feed of tower AT1: ESTARL's charge estimate, in the default flow bounds.
                XLPVariable feed = xlp.FindVariableObject("SAT1ARL");
                Assert.Equal(80, feed.Value);
                Assert.Equal(10000, feed.UpperBnd);
                // The cut point of the middle cut and the T95 of the bottom cut, in NCRDCUTS's ranges.
                Assert.Equal(600, xlp.FindVariableObject("QECPMID").LowerBnd);
                Assert.Equal(700, xlp.FindVariableObject("QECPMID").UpperBnd);
                Assert.Equal(900, xlp.FindVariableObject("QT95BTM").LowerBnd);
                Assert.Equal(1200, xlp.FindVariableObject("QT95BTM").UpperBnd);
                // The crude submodel of the tower: feed balance and the cuts' product limit.
                Assert.Equal(-1, xlp.FindNonZeroObject(xlp.FindEquationObject("EBALAT1"), feed).Value);
                Assert.Equal(1, xlp.FindNonZeroObject(xlp.FindEquationObject("LBALAT1"), xlp.FindVariableObject("SAT1MID")).Value);
            }
        }
    }
}
