// Stand-in for the crude-distillation (SCD) model base class (SCDManagedWrapper assembly).
// PimsSCDModel derives from it and reaches the engine through _scdAccess (PimsSCDModel.cs); the
// project exposes the same object as PimsSCDModel.ScdWrapper (PimsModel.ScdClosedForm.cs).
namespace SCDManagedWrapper
{
    public class CSCDModel
    {
        /// <summary>The engine object of this model.</summary>
        protected CSCDWrapper _scdAccess = new CSCDWrapper();
    }
}
