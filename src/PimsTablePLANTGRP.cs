#region Using Directives

using System;

#endregion

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
  /// <summary>
  /// Table assigning plants and depots to user groups.
  /// </summary>
  public class PimsTablePLANTGRP : PimsTableStandard
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="Model">Model.</param>
    /// <param name="Data">Array, either a string or a float, containing the data.</param>
    public PimsTablePLANTGRP(PimsModel Model, Array Data):
                                    base(Model, "PLANTGRP", Data)
    {

    }

    /// <summary>
    /// Default constructor.  Needed for Object cloning.
    /// </summary>
    protected PimsTablePLANTGRP()
    {
    }

    #region Privates

    /// <summary>
    /// Returns a replica of the current PimsTable object.
    /// </summary>
    public override PimsTable ReplicateTable(String replicaName)
    {
      // The empty instance must be set before the base call, which fills it, so the replica keeps
      // this subclass's overrides.
      m_Clone = new PimsTablePLANTGRP();
      return base.ReplicateTable(replicaName);
    }

    /// <summary>
    /// Modifies the original row tag's parsing.
    /// </summary>
    /// <param name="pRow">Single row of the table.</param>
    public override void ParseRowTag(PimsTableRow pRow)
    {
      base.ParseRowTag(pRow);
      // If extended tags are not being used, just add the row to the row
      // name tag to act as a group.
      if (!Model.Settings.ExtendedTags)
      {
        // Appended after the base parse, so Field[0] is the row name only when the base added no
        // field of its own.
        pRow.Field.Add(pRow.Name);
      }
      pRow.User.Add(pRow.Field[0]);
    }

    /// <summary>
    /// Modifies the original column tag's parsing.
    /// </summary>
    /// <param name="pCol">Single column of the table.</param>
    public override void ParseColumnTag(PimsTableColumn pCol)
    {
      base.ParseColumnTag(pCol);
      // If extended tags are not being used, we divide the column name into the
      // material tag and the plant tag.
      if (Model.Settings.ExtendedTags)
      {
        // With extended tags the base parse is expected to have filled at least two fields; fewer
        // would make these indexes throw.
        pCol.Material.Add(pCol.Field[0]);
        pCol.Plant.Add(pCol.Field[1]);
      }
      else
      {
        if (pCol.Name.Length > 3)
        {
          // Without extended tags the first three characters are the material tag and the rest is
          // the plant tag, e.g. "ABCP01" gives material "ABC" and plant "P01". Names of three
          // characters or fewer get no fields, so Plant stays empty and Validate reports the
          // column.
          pCol.Field.Add(pCol.Name.Substring(0, 3));
          pCol.Field.Add(pCol.Name.Substring(3));
          pCol.Material.Add(pCol.Field[0]);
          pCol.Plant.Add(pCol.Field[1]);
        }
      }
    }

    /// <summary>
    /// Check for User type constraints.
    /// </summary>
    /// <returns>False if at least one invalid constraint was found; true otherwise.</returns>
    public override bool Validate()
    {
      var error = base.Validate();
      // Check for improper plant type.
      foreach (PimsTableRow r in Rows)
      {
        // A row with no group name is dropped quietly, without a message, before any column of it
        // is checked.
        if (r.User.Value == null || r.User.Value == "")
        {
          // Mark the row for deletion.
          r.MarkRowForDelete = true;
          continue;
        }
        // A group name may not match an existing stream tag; the row is reported and its columns
        // are not checked.
        PimsMaterial material = Model.Tags.Materials((string)r.User);
        if (material != null)
        {
          error = false;
          PimsMessage pimsError = new PimsMessage("IDS_E643", new string[] { TableName }, r.Name, "",
            new string[] { (string)r.User, TableName, "Stream Tags" });
          PimsSession.Singleton.PimsMessages.Add(pimsError);
          continue;
        }
        PimsGroup group = Model.Tags.Groups((string)r.User);
        if (group != null)
        {
          error = false;
          PimsMessage pimsError = new PimsMessage("IDS_E643", new string[] { TableName }, r.Name, "",
            new string[] { (string)r.User, TableName, "Group Tags" });
          PimsSession.Singleton.PimsMessages.Add(pimsError);
          continue;
        }
        foreach (PimsTableColumn c in r.SparseColumnEntries)
        {
          PimsModel model = null;
          PimsDepot depot = null;
          // A missing plant tag leaves both lookups null, so the column is reported and marked
          // like an unknown plant.
          if (c.Plant.Value != null)
          {
            model = Model.Tags.Models(c.Plant.Value);
            if (model == null)
              depot = Model.Tags.Depots(c.Plant.Value);
          }
          // A plant tag is accepted if it names either a model or a depot.
          if (model == null && depot == null)
          {
            error = false;
            PimsMessage pimsError = new PimsMessage("IDS_W709",
                                                    new string[] { TableName },
                                                    r.Name,
                                                    c.Name,
                                                    new string[] { c.Plant.Value,
                                                                    r.Name,
                                                                    TableName});
            PimsSession.Singleton.PimsMessages.Add(pimsError);
            c.MarkColForDelete = true;
          }
        }
      }
      // Marked rows and columns are removed only after the loops, so the collections being
      // iterated are not changed.
      ClearDeletedRowsAndColumns();
      return error;
    }
    #endregion
  }
}
