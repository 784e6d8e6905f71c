// Stand-in for the SCD model kinds (SCDManagedWrapper assembly, SCDVisualization.SCDModel): the
// model type handed to CSCDWrapper.XSCDcreate (PimsSCDModel.CreateSCD). Only the closed form is
// asked for.
namespace SCDVisualization.SCDModel
{
    public enum SynesisOptimizationModel
    {
        XTYPE_CLOSED_FORM = 1
    }
}
