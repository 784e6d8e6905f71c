/*
 * Turns the SEQUENCE, STATTANK, SHUTDOWN and PINV tables into rows and columns for the model's
 * slice scheduling, unless Settings.ExtendedTags is set. SHUTDOWN dates become per-period shutdown
 * fractions in SHUTDOWNX. SEQUENCE rows become sorted PimsTimeslice objects that are grouped by
 * unit into sets and sub-slices. From those objects, one section after another passes row name,
 * column name and value triples to sxAdder against the sxArray field. Finally the method edits the
 * ROWS, BOUNDS, MIP and UTILBUY tables, scans ROWS and enabled submodels for matching switch rows,
 * and adds warnings and errors to PimsSession.Singleton.PimsMessages.
 */
#pragma warning disable 109,114,219,429,168,162

using System;
using System.Collections;

using System.ComponentModel;
using System.Windows.Forms;
using System.IO.Compression;

namespace Belnelia.SupplyChain.PIMS.PimsModelData {
public partial class PimsModel : PimsGlobalObject {
	#region timeSlice
	/// <summary>
	/// Runs as a single pass whose sections depend on earlier ones: SHUTDOWNX must exist before
	/// sequence starts are checked, and Subslice and Iset must be assigned before any matrix
	/// section runs. Every table value equal to noValue counts as not entered. Slice names are
	/// sliced by fixed positions up to index 6, so each must be at least seven characters long. For
	/// a name such as S123A01, the first four characters S123 identify the unit, the character at
	/// index 5 is the run, and a column name is formed by replacing the character at index 4, as in
	/// S123I01.
	/// </summary>
	public void timeSlice() {
		const double noValue = 1e+30;
		bool enabled = true;
		// enabled is always true, so only Settings.ExtendedTags can skip the whole method.
		if (Settings.ExtendedTags || !enabled) {
			return;
		}
		IComparer c = new PimsSliceCompare();
		PimsTable utilbuy = UTILBUY;
		PimsTable rows = ROWS;
		PimsTable bounds = BOUNDS;
		PimsTable mip = MIP;
		PimsTable pinv = PINV;
		PimsTableThirdNorm receive = (PimsTableThirdNorm)GetTable("RECEIVE");
		PimsTableThirdNorm stattank = (PimsTableThirdNorm)GetTable("STATTANK");
		PimsTableThirdNorm sequence = (PimsTableThirdNorm)GetTable("SEQUENCE");
		PimsTableThirdNorm shutdown = (PimsTableThirdNorm)GetTable("SHUTDOWN");
		PimsTable shutdownx = null;
		string slice, txt, unit, period;
		double dbl;
		int k;
		int restPeriods = Settings.SXRestPeriods;
		// nPeriods is the period count used for index arithmetic on Tags.PeriodTagList, together
		// with restPeriods.
		int nPeriods = Tags.PeriodTagList.Count;
		DateTime start = Settings.STARTDT;
		ArrayList startdts = new ArrayList();
		ArrayList enddts = new ArrayList();
		// Builds start and end dates parallel to PeriodTagList, chaining each period from the
		// previous end. Example: STARTDT plus lengths 30 and 31 gives the spans [day 0, day 30)
		// and [day 30, day 61).
		foreach (PimsPeriod it in Tags.PeriodTagList) {
			startdts.Add(start);
			TimeSpan ts = TimeSpan.FromDays(it.Length);
			start = start.Add(ts);
			enddts.Add(start);
		}
		//==== check for shutdowns
		if (shutdown != null) {
			shutdownx = GetCreateTable("SHUTDOWNX");
			foreach (PimsPeriod it in Tags.PeriodTagList) {
				shutdownx.AddColumn(it.Name);
			}
			// The first pass sets every cell of every unit row to 0, so the second pass can add
			// fractions from a clean base even when a unit appears in several SHUTDOWN rows.
			foreach (PimsTableThNormRow it in shutdown.Rows) {
				unit = it.TextValue("Unit");
				PimsTableRow row = shutdownx.AddRow(unit);
				foreach (PimsTableColumn col in shutdownx.Columns) {
					row[col] = 0;
				}
			}
			foreach (PimsTableThNormRow it in shutdown.Rows) {
				unit = it.TextValue("Unit");
				PimsTableRow row = shutdownx.Rows[unit];
				DateTime dt;
				// Rows without a date, or whose Days is empty or not positive, add nothing.
				bool hasDate = it.GetDateTimeValue(out dt);
				if (hasDate) {
					double days = it["Days"];
					if (days == noValue || days <= 0) {
						continue;
					}
					DateTime enddt = dt.AddDays(days);
					k = -1;
					foreach (PimsPeriod j in Tags.PeriodTagList) {
						DateTime startdt = (DateTime)startdts[++k];
						DateTime enddt2 = (DateTime)enddts[k];
						// Clips the shutdown window to this period and stores the overlap as a
						// fraction of the period length. Example: 30-day periods and a shutdown
						// starting on day 20 for 15 days give 10/30 = 0.333 in period 1 and 5/30 =
						// 0.167 in period 2.
						if (dt > startdt) {
							startdt = dt;
						}
						if (enddt < enddt2) {
							enddt2 = enddt;
						}
						TimeSpan ts = enddt2 - startdt;
						double tot = ts.TotalDays;
						if (tot <= 0) {
							continue;
						}
						tot /= j.Length;
						row[j.Name] = row[j.Name] + tot;
						// Overlapping shutdowns for the same unit add together, so the sum is
						// capped at a full period of 1.
						if (row[j.Name] > 1) {
							row[j.Name] = 1;
						}
					}
				}
			}
		}
		//==== set most static columns
		PimsTableColumn column = pinv.Columns["STATIC"];
		// The STATIC and TOLEMPTY columns are only marked here; ClearDeletedRowsAndColumns removes
		// them from PINV.
		if (column != null) { column.MarkColForDelete = true; }

		column = pinv.Columns["TOLEMPTY"];
		if (column != null) { column.MarkColForDelete = true; }

		pinv.ClearDeletedRowsAndColumns();
		//==== get static variables in PINV
		ArrayList dyntanks = new ArrayList();
		column = pinv.Columns["SXStatic"];
		if (column != null) {
			foreach (PimsTableRow row in pinv.Rows) {
				if (row[column] != noValue) {
					dyntanks.Add(row.Name);
				}
			}
		}
		//==== check that all statics have bounds in SEQUENCE
		int nstatics = 0;
		if (stattank != null) {
			nstatics = stattank.Rows.RowList.Count;
		}
		column = pinv.Columns["SXStatic"];
		if (stattank != null) {
			// Each STATTANK row must name a TimeSlice that appears in SEQUENCE and a StaticTank
			// whose PINV SXStatic value is entered. Otherwise the row is marked for deletion with
			// a warning, and a row that fails both checks gets both warnings.
			foreach (PimsTableThNormRow it in stattank.Rows) {
				slice = it.TextValue("TimeSlice");
				bool found = false;
				if (sequence != null) foreach (PimsTableThNormRow it2 in sequence.Rows) {
					if (it2.TextValue("TimeSlice") == slice) {
						found = true;
						break;
					}
				}
				if (!found) {
					it.MarkRowForDelete = true;
					PimsMessage message = new PimsMessage("IDS_W627", new string[0],"","",
					new string[]{slice});
					PimsSession.Singleton.PimsMessages.Add(message);
				}
				string tank = it.TextValue("StaticTank");
				bool hasStaticValue = false;
				PimsTableRow inv = pinv.Rows[tank];
				if (inv != null && column != null) {
					dbl = inv[column];
					if (dbl != noValue) {
						hasStaticValue = true;
					}
				}
				if (!hasStaticValue) {
					it.MarkRowForDelete = true;
					PimsMessage message =
					new PimsMessage("IDS_W628", new string[0],"","",
					new string[]{tank, slice});
					PimsSession.Singleton.PimsMessages.Add(message);
				}
			}
			// Deletion is deferred until after the loop so that marking rows does not change
			// stattank.Rows while it is being enumerated.
			stattank.ClearDeletedRows();
		}
		//==== put sequence data into private format
		ArrayList seqs = new ArrayList();
		if (HaveTable("SEQUENCE")) {
			foreach (PimsTableThNormRow it in sequence.Rows) {
				slice = it.TextValue("TimeSlice");
				PimsTimeslice seq = new PimsTimeslice(slice);
				seqs.Add(seq);
				txt = it.TextValue("Throughput");
				if (txt != null) {
					seq.Throughput = txt;
				}
				// An empty Start becomes 0, and later sections treat only a positive Start as a
				// start date.
				dbl = it["Start"];
				if (dbl == noValue) {
					dbl = 0;
				}
				seq.Start = dbl;
				// A slice with a start date whose unit, taken from the first four name characters,
				// already has some shutdown in the first period is reported.
				if (seq.Start > 0 && shutdownx != null) {
					PimsTableRow row3 = shutdownx.Rows[seq.Name.Substring(0, 4)];
					if (row3 != null) {
						if (row3[Tags.PeriodTagList[0].Name] > 0) {
						PimsMessage message = new PimsMessage("IDS_E678", new string[0], "", "",
						new string[] { row3.Name });
						PimsSession.Singleton.PimsMessages.Add(message);
						}
					}
				}
				double minrate, maxrate;
				// MinRate falls back to 0, but MaxRate has no fallback, so an empty MaxRate stays
				// noValue and becomes the per-period default below.
				minrate = it["MinRate"];
				if (minrate == noValue) {
					minrate = 0;
				}
				maxrate = it["MaxRate"];
				dbl = it["ModeMinBatch"];
				if (dbl == noValue) {
					dbl = 0;
				}
				seq.Minbatch = dbl;
				dbl = it["SubMinBatch"];
				if (dbl == noValue) {
					dbl = 0;
				}
				seq.Subbatch = dbl;
				dbl = it["Synchronize"];
				if (dbl == noValue) {
					dbl = 0;
				}
				seq.Sync = dbl;
				seq.Active = it["MaxActive"];
				seq.Breaker = it["Penalty"];
				dbl = it["Idle"];
				// Idle is true only for a positive entered value, and it forces every per-period
				// minimum and maximum rate to 0.
				seq.Idle = dbl > 0 && dbl != noValue;
				{
					k = 0;
					foreach (PimsPeriod j in Tags.PeriodTagList) {
						// A per-period column such as MinRate joined with the period name
						// overrides the general rate. Only when it is empty does the general
						// MinRate or MaxRate apply.
						string colname = nameConcat("MinRate", j.Name);
						dbl = it[colname];
						if (dbl == noValue) {
							dbl = minrate;
						}
						if (seq.Idle) {
							dbl = 0;
						}
						seq.Minrate[k] = dbl;
						colname = nameConcat("MaxRate", j.Name);
						dbl = it[colname];
						if (dbl == noValue) {
							dbl = maxrate;
						}
						if (seq.Idle) {
							dbl = 0;
						}
						seq.Maxrate[k] = dbl;
						++k;
					}
				}
			}
			// The sort order from PimsSliceCompare matters: the set and sub-slice grouping below
			// only joins slices that sit next to each other in seqs.
			seqs.Sort(c);
		}
		//==== A sync element with 0 start date gets it from another sync element
		foreach (PimsTimeslice seq in seqs) {
			// Copies a start date to other slices in the same Sync group whose Start is not
			// positive. Once copied, those slices no longer qualify as targets, so the first slice
			// in sorted order with a nonzero Start decides the value for its group.
			if (seq.Start != 0 && seq.Sync != 0) {
				foreach (PimsTimeslice seq2 in seqs) {
					if (seq2.Name == seq.Name) {
						continue;
					}
					if (seq2.Sync == seq.Sync && seq2.Start <= 0) {
						seq2.Start = seq.Start;
						PimsMessage message = new PimsMessage("IDS_W123", new string[0], "", "",
						new string[] { seq2.Name, seq.Sync.ToString() });
						PimsSession.Singleton.PimsMessages.Add(message);
					}
				}
			}
		}
		//==== reconcile sequence with static informatio
		int irow = 0;
		int iset = 1;
		slice = "";
		string slice1 = "";
		string slice2 = "";
		string slice3 = "";
		// slice1 is the previous name and slice3 the previous Subslice. Example: S123A01, S123A02,
		// S123A03, S123B01 get the sub-slices "", S123A01, S123A01 and "". Slices whose first four
		// characters differ from the previous slice start a new Iset, numbered from 1.
		foreach (PimsTimeslice seq in seqs) {
			slice1 = slice;
			slice3 = slice2;
			slice = seq.Name;
			if (irow > 0) {
				bool sameUnit = false;
				sameUnit = (slice.Substring(0, 4) == slice1.Substring(0, 4));
				if (sameUnit) {
					bool sameRun = false;
					sameRun = (slice.Substring(5, 1) == slice1.Substring(5, 1));
					if (sameRun) {
						if (slice3 == "") {
							slice2 = slice1;
						} else {
							slice2 = slice3;
						}
					}
					else {
						slice2 = "";
					}
				} else {
					++iset;
					slice2 = "";
				}
			}
			seq.Subslice = slice2;
			seq.Iset = iset;
			++irow;
		}
		//==== check active range
		unit = "";
		{
			int q = 1;
			// For each set, the last entered Active value in sorted order is copied to every slice
			// of the set. More than one idle slice in a set produces an error naming the unit.
			while (q <= iset) {
				double limit = noValue;
				int k2 = 0;
				foreach (PimsTimeslice seq in seqs) {
					if (seq.Iset == q) {
						unit = seq.Name.Substring(0, 4);
						if (seq.Active != noValue) {
							limit = seq.Active;
						}
						if (seq.Idle) {
							++k2;
						}
					}
				}
				if (limit != noValue) {
					foreach (PimsTimeslice seq in seqs) {
						if (seq.Iset == q) {
							seq.Active = limit;
						}
					}
				}
				if (k2 > 1) {
					PimsMessage message = new PimsMessage("IDS_E334", new string[0],
						"", "", new string[] { unit });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
				++q;
			}
		}
		//==== make up list of statics
		sxArray = new ArrayList();
		//==== make the static matrix
		foreach (PimsTimeslice seq in seqs) {
			// Each slice gets an L row with the negated maximum rate and a G row with the negated
			// minimum rate per period, both in the slice's own period column. The row names drop
			// the first character of the slice name.
			string periodname = seq.Name;
			periodname = periodname.Substring(1);
			k = 0;
			foreach (PimsPeriod j in Tags.PeriodTagList) {
				string whichrow = nameConcat("L", periodname, j.Name);
				string whichcol = nameConcat(seq.Name, j.Name);
				dbl = -seq.Maxrate[k];
				sxAdder(whichrow, whichcol, dbl, sxArray);
				whichrow = nameConcat("G", periodname, j.Name);
				dbl = -seq.Minrate[k];
				sxAdder(whichrow, whichcol, dbl, sxArray);
				++k;
			}
		}
		//==== full time slice to make J  and K
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				txt = "L" + slice.Substring(1, 3) + "P" + slice.Substring(5, 2);
				string whichcol = seq.Name;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					if (!j.RestPeriod) {
						string whichrow = nameConcat(txt, j.Name);
						string whichcol2 = nameConcat(whichcol, j.Name);
						sxAdder(whichrow, whichcol2, 1, sxArray);
						whichcol2 = whichcol.Substring(0, 4) + "I" + whichcol.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol2, -1, sxArray);
					}
				}
			} else {
				slice = seq.Subslice;
				txt = "L" + slice.Substring(1, 3) + "P" + slice.Substring(5, 2);
				string whichcol = seq.Name;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					if (!j.RestPeriod) {
						string whichrow = nameConcat(txt, j.Name);
						string whichcol2 = nameConcat(whichcol, j.Name);
						sxAdder(whichrow, whichcol2, 1, sxArray);
					}
				}
			}
		}
		//==== full zero row
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				txt = "L" + slice.Substring(1, 3) + "Z" + slice.Substring(5, 2);
				string whichcol = seq.Name;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					if (!j.RestPeriod) {
						string whichrow = nameConcat(txt, j.Name);
						string whichcol2 = nameConcat(whichcol, j.Name);
						sxAdder(whichrow, whichcol2, -1000, sxArray);
						whichcol2 = whichcol.Substring(0, 4) + "I" + whichcol.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol2, 1, sxArray);
					}
				}
			} else {
				slice = seq.Subslice;
				txt = "L" + slice.Substring(1, 3) + "Z" + slice.Substring(5, 2);
				string whichcol = seq.Name;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					if (!j.RestPeriod) {
						string whichrow = nameConcat(txt, j.Name);
						string whichcol2 = nameConcat(whichcol, j.Name);
						sxAdder(whichrow, whichcol2, -1000, sxArray);
					}
				}
			}
		}
		//==== mutually exclusive sub-slices
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				string prefix = "L" + slice.Substring(1, 3) + "IJ" + slice.Substring(5, 1);
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					if (!j.RestPeriod) {
						string whichcol = slice.Substring(0, 4) + "I" + slice.Substring(5, 2);
						string whichrow = nameConcat(prefix, j.Name);
						string whichcol2 = nameConcat(whichcol, j.Name);
						sxAdder(whichrow, whichcol2, -1, sxArray);
						whichcol2 = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol2, 1, sxArray);
					}
				}
			}
		}
		//==== on and off
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				txt = "L" + slice.Substring(1, 3) + "M" + slice.Substring(5, 2);
				string whichcol = slice;
				int jp = -1;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					jp++;
					if (!j.RestPeriod) {
						PimsPeriod j2 = null;
						// j2 is the following period. It is used only when jp is below nPeriods -
						// restPeriods - 1, which keeps it non-null as long as restPeriods is not
						// negative.
						if (jp < nPeriods - 1) {
							j2 = Tags.PeriodTagList[jp + 1];
						}
						string ename = nameConcat("Epenrow", j.Name);
						double penalty = Settings.SXPenalty;
						// The M row name is repeated as its own column, with -1 there and
						// -SXPenalty in the Epenrow row of the period.
						string whichrow = txt.Substring(0, 6) + j.Name + j.Name;
						string whichrow2 = whichrow;
						sxAdder(whichrow, whichrow2,-1,sxArray);
						sxAdder(ename, whichrow2,-penalty,sxArray);
                        //OFF
						whichcol = nameConcat(slice, j.Name);
						sxAdder(whichrow, whichcol,-j.Length,sxArray);
						whichcol = slice.Substring(0, 4) + "I" + slice.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol,seq.Minbatch,sxArray);
						// This extra L term is added only in the last non-rest period. Example: 6
						// periods with 2 rest periods make jp equal to 3, which is the fourth
						// period.
						if (jp == nPeriods - 1 - restPeriods) {
							whichcol = slice.Substring(0, 4) + "L" + slice.Substring(5, 2) + j.Name;
							sxAdder(whichrow, whichcol, -seq.Minbatch, sxArray);
						}
						whichcol = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol, -seq.Minbatch, sxArray);
                        //ON
						if (jp < nPeriods - restPeriods - 1) {
							whichcol = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j2.Name;
							sxAdder(whichrow, whichcol, -seq.Minbatch, sxArray);
							whichrow = txt.Substring(0, 6) + j.Name + j2.Name;
							whichrow2 = whichrow;
							sxAdder(whichrow, whichrow2, -1, sxArray);
							sxAdder(ename, whichrow2, -penalty, sxArray);
							whichcol = nameConcat(slice, j.Name);
							sxAdder(whichrow, whichcol,-j.Length,sxArray);
							whichcol = nameConcat(slice, j2.Name);
							sxAdder(whichrow, whichcol,-j2.Length,sxArray);
							whichcol = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j2.Name;
							sxAdder(whichrow, whichcol, seq.Minbatch, sxArray);
						}
					}
				}
			} else {
				// Sub-slices add only their own duration terms to the M rows of their main slice,
				// with no I, J or L terms and no penalty column.
				slice = seq.Subslice;
				txt = "L" + slice.Substring(1, 3) + "M" + slice.Substring(5, 2);
				string whichcol = seq.Name;
				int jp = -1;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					jp++;
					if (!j.RestPeriod) {
						PimsPeriod j2 = null;
						if (jp < nPeriods - 1) {
							j2 = Tags.PeriodTagList[jp + 1];
						}
						string whichrow = txt.Substring(0, 6) + j.Name + j.Name;
						whichcol = nameConcat(seq.Name, j.Name);
						sxAdder(whichrow, whichcol,-j.Length,sxArray);
						if (jp < nPeriods - restPeriods - 1) {
							whichrow = txt.Substring(0, 6) + j.Name + j2.Name;
							whichcol = nameConcat(seq.Name, j.Name);
							sxAdder(whichrow, whichcol,-j.Length,sxArray);
							whichcol = nameConcat(seq.Name, j2.Name);
							sxAdder(whichrow, whichcol,-j2.Length,sxArray);
						}
					}
				}
			}
		}
		//==== start subslices
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				txt = "L" + slice.Substring(1, 3) + "S" + slice.Substring(5, 2);
				string whichcol = slice;
				int jp = -1;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					jp++;
					if (!j.RestPeriod) {
						if (jp == 0) {
							continue;
						}
						string whichrow = nameConcat(txt, j.Name);
						whichcol = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol,1,sxArray);
						PimsPeriod j2 = Tags.PeriodTagList[jp - 1];
						whichcol = slice.Substring(0, 4) + "I" + slice.Substring(5, 2) + j2.Name;
						sxAdder(whichrow, whichcol, -1, sxArray);
					}
				}
			}
		}
		//===== One subslice at a time
		int iprev = -1;
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				int icur = seq.Iset;
				// The EXC rows are written once per set, from its first main slice in sorted
				// order. They have a right-hand side of 1 and +1 on the J column of every main
				// slice in that set.
				if (icur != iprev) {
					iprev = seq.Iset;
					txt = "L" + slice.Substring(1, 3) + "EXC";
					int jp = -1;
					foreach (PimsPeriod j in Tags.PeriodTagList) {
						jp++;
						if (!j.RestPeriod) {
							string whichrow = nameConcat(txt, j.Name);
							string whichcol = "RHS";
							sxAdder(whichrow, whichcol,1,sxArray);
							foreach (PimsTimeslice seq2 in seqs) {
								icur = seq2.Iset;
								if (icur == iprev && seq2.Subslice == "") {
									string name2 = seq2.Name;
									whichcol = name2.Substring(0, 4) + "J" + name2.Substring(5, 2) + j.Name;
									sxAdder(whichrow, whichcol,1,sxArray);
								}
							}
						}
					}
				}
			}
		}
		//==== prevent switching off then on
		{
			int jp = -1;
			foreach (PimsPeriod j in Tags.PeriodTagList) {
				jp++;
				if (!j.RestPeriod) {
					PimsPeriod j2 = null;
					if (jp < nPeriods - 1) {
						j2 = Tags.PeriodTagList[jp + 1];
					}
					// For every ordered pair of distinct main slices in the same set, each
					// non-rest period gets a row with RHS 2. When the next period is a rest period
					// or missing, the L column of the current period takes the place of the
					// next-period J column.
					foreach (PimsTimeslice seq in seqs) {
						if (seq.Subslice != "") {
							continue;
						}
						slice = seq.Name;
						iset = seq.Iset;
						foreach (PimsTimeslice seq2 in seqs) {
							if (seq2.Subslice != "") {
								continue;
							}
							string name2 = seq2.Name;
							if (name2 != seq.Name && seq2.Iset == iset) {
								txt = "L" + seq.Name.Substring(1, 3) + seq.Name.Substring(5, 1) + "-" + seq2.Name.Substring(5, 1) + j.Name;
								string whichcol = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j.Name;
								sxAdder(txt, whichcol, 1, sxArray);
								if (j2 != null && !j2.RestPeriod) {
									whichcol = slice.Substring(0, 4) + "J" + slice.Substring(5, 2) + j2.Name;
								} else {
									whichcol = slice.Substring(0, 4) + "L" + slice.Substring(5, 2) + j.Name;
								}
								sxAdder(txt, whichcol, 1, sxArray);
								whichcol = seq2.Name.Substring(0, 4) + "I" + seq2.Name.Substring(5, 2) + j.Name;
								sxAdder(txt, whichcol, 1, sxArray);
								whichcol = "RHS";
								sxAdder(txt, whichcol, 2, sxArray);
							}
						}
					}
				}
			}
		}
		//==== Utility balance
		unit = "";
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				if (slice.Substring(0, 4) != unit) {
					unit = slice.Substring(0, 4);
					foreach (PimsPeriod j in Tags.PeriodTagList) {
						double shutduration = 1.0 / j.Length;
						foreach (PimsTimeslice seq2 in seqs) {
							if (seq2.Subslice != "") {
								continue;
							}
							if (seq2.Name.Substring(0, 4) != unit) {
								continue;
							}
							txt = "UBAL" + slice.Substring(1, 3) + j.Name;
							string whichcol = seq2.Name.Substring(0, 4) + "I" + seq2.Name.Substring(5, 2) + j.Name;
							sxAdder(txt, whichcol, shutduration, sxArray);
							whichcol = seq2.Name.Substring(0, 4) + "J" + seq2.Name.Substring(5, 2) + j.Name;
							sxAdder(txt, whichcol, -shutduration, sxArray);
						}
					}
				}
			}
		}
		//==== Gluts dummy for units
		unit = "";
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				if (slice.Substring(0, 4) != unit) {
					unit = slice.Substring(0, 4);
					foreach (PimsPeriod j in Tags.PeriodTagList) {
						// Unlike the UBAL rows, this loop has no Subslice filter, so sub-slices of
						// the unit also put their L column into the GDUM row.
						foreach (PimsTimeslice seq2 in seqs) {
							if (seq2.Name.Substring(0, 4) != unit) {
								continue;
							}
							txt = "GDUM" + slice.Substring(1, 3) + j.Name;
							string whichcol = seq2.Name.Substring(0, 4) + "L" + seq2.Name.Substring(5, 2) + j.Name;
							sxAdder(txt, whichcol, 1, sxArray);
						}
					}
				}
			}
		}
		//==== COMMON
		iprev = 0;
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Iset != iprev) {
				iprev = seq.Iset;
				slice = seq.Name;
				txt = "ECAP" + slice.Substring(1, 3);
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					string whichrow = nameConcat(txt, j.Name);
					string whichcol = "RHS";
					dbl = 1.0;
					// The ECAP right-hand side is 1 minus the unit's shutdown fraction. Example:
					// 0.333 shut gives 0.667, and every slice in the set, sub-slices included,
					// gets +1.
					if (shutdownx != null) {
						double shut = shutdownx[slice.Substring(0, 4), j.Name];
						if (shut != noValue) {
							dbl -= shut;
						}
					}
					sxAdder(whichrow, whichcol, dbl, sxArray);
					foreach (PimsTimeslice seq2 in seqs) {
						if (seq2.Iset == iprev) {
							string name2 = seq2.Name;
							whichcol = nameConcat(name2, j.Name);
							sxAdder(whichrow, whichcol, 1, sxArray);
						}
					}
				}
			}
		}
		//==== ACTIVE
		iprev = 0;
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Iset != iprev) {
				iprev = seq.Iset;
				// Active was already spread across the set, so the first slice of the set decides
				// whether an LACT row is written.
				dbl = seq.Active;
				if (dbl != noValue) {
					foreach (PimsPeriod j in Tags.PeriodTagList) {
						string whichrow = "LACT" + seq.Name.Substring(1, 3) + j.Name;
						string whichcol = "RHS";
						sxAdder(whichrow, whichcol, dbl, sxArray);
						foreach (PimsTimeslice seq2 in seqs) {
							if (seq2.Iset == iprev) {
								whichcol = seq2.Name.Substring(0, 4) + "I" + seq2.Name.Substring(5, 2) + j.Name;
								sxAdder(whichrow, whichcol, 1, sxArray);
							}
						}
					}
				}
			}
		}
		//==== MAXPERIOD
		iprev = 0;
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Iset != iprev) {
				iprev = seq.Iset;
				// Uses only the period at index nPeriods - restPeriods - 1, the same last non-rest
				// index used for the L terms above.
				PimsPeriod j = Tags.PeriodTagList[nPeriods - restPeriods - 1];
				string whichrow = "LMAX" + seq.Name.Substring(1, 3) + j.Name;
				string whichcol = "RHS";
				sxAdder(whichrow, whichcol, 1, sxArray);
				foreach (PimsTimeslice seq2 in seqs) {
					if (seq2.Iset == iprev) {
						whichcol = seq2.Name.Substring(0, 4) + "L" + seq2.Name.Substring(5, 2) + j.Name;
						sxAdder(whichrow, whichcol, 1, sxArray);
					}
				}
			}
		}
		//==== SYNCHRONIZE synchronized slices to line up - only in HALF model
		{
			int n = 0;
			foreach (PimsTimeslice seq in seqs) {
				++n;
				// n and m count positions in seqs so that each pair with the same Sync is linked
				// once, with the earlier slice as +1 and the later one as -1. The last slice is
				// skipped because it has no later partner.
				if (seq.Sync == 0 || n == seqs.Count) {
					continue;
				}
				slice = seq.Name;
				int m = 0;
				foreach (PimsTimeslice seq2 in seqs) {
					++m;
					if (m <= n) {
						continue;
					}
					if (seq2.Sync == seq.Sync) {
						k = 0;
						foreach (PimsPeriod j in Tags.PeriodTagList) {
							k++;
							txt = "E" + slice.Substring(1, 6) + j.Name;
							string whichcol = seq.Name.Substring(0, 7) + j.Name;
							sxAdder(txt, whichcol, 1, sxArray);
							whichcol = seq2.Name.Substring(0, 7) + j.Name;
							sxAdder(txt, whichcol, -1, sxArray);
							// J terms are linked in every period except the last one. L terms are
							// linked only in the period at 1-based position nPeriods -
							// restPeriods.
							if (k < nPeriods) {
								txt = "E" + seq.Name.Substring(1, 3) + "J" + seq.Name.Substring(5, 2) + j.Name;
								whichcol = seq.Name.Substring(0, 4) + "J" + seq.Name.Substring(5, 2) + j.Name;
								sxAdder(txt, whichcol, 1, sxArray);
								whichcol = seq2.Name.Substring(0, 4) + "J" + seq2.Name.Substring(5, 2) + j.Name;
								sxAdder(txt, whichcol, -1, sxArray);
							}
							if (k == nPeriods - restPeriods) {
								txt = "E" + seq.Name.Substring(1, 3) + "L" + seq.Name.Substring(5, 2) + j.Name;
								whichcol = seq.Name.Substring(0, 4) + "L" + seq.Name.Substring(5, 2) + j.Name;
								sxAdder(txt, whichcol, 1, sxArray);
								whichcol = seq2.Name.Substring(0, 4) + "L" + seq2.Name.Substring(5, 2) + j.Name;
								sxAdder(txt, whichcol, -1, sxArray);
							}
						}
					}
				}
			}
		}
		string txtu = "FREE";
		//==== free idle time slices
		foreach (PimsTimeslice seq in seqs) {
			// Idle slices get +1 in the FREE column of both their L and G rows in every period.
			if (seq.Idle) {
				txt = seq.Name;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					string whichrow = "L" + txt.Substring(1, 6) + j.Name;
					sxAdder(whichrow, txtu, 1, sxArray);
					whichrow = "G" + txt.Substring(1, 6) + j.Name;
					sxAdder(whichrow, txtu, 1, sxArray);
				}
			}
		}
		//==== throughput
		string tableName = "";
		PimsTable anytable = null;
		PimsTable thru = null;
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Throughput == "") {
                //==== report warning message if the throughput for a timeslice is not specified
				PimsMessage message = new PimsMessage("IDS_W666", new string[0], "", "",
				new string[] { seq.Name });
				PimsSession.Singleton.PimsMessages.Add(message);
				continue;
			}
			// The first four characters of Throughput name a table, which is looked up again only
			// when the name changes. If the table exists, characters 4-6 name its column, so the
			// value must then be at least seven characters long. Otherwise the whole Throughput
			// string becomes a column of ROWS.
			if (seq.Throughput.Substring(0, 4) != tableName) {
				tableName = seq.Throughput.Substring(0, 4);
				thru = GetTable(tableName);
			}
			for (int m = 1; m <= 2; ++m) {
				txt = "L" + seq.Name.Substring(1, 6);
				if (m == 2) {
					txt = "G" + seq.Name.Substring(1, 6);
				}
				string colName;
				if (thru == null) {
					anytable = rows;
					colName = seq.Throughput;
				}
				else {
					colName = seq.Throughput.Substring(4, 3);
					anytable = thru;
				}
				PimsTableRow row = anytable.AddRow(txt);
				PimsTableColumn col = anytable.AddColumn(colName);
				dbl = row[col];
				// An entered value other than 1 is reported and then overwritten with 1.
				if (dbl != noValue && dbl != 1) {
					PimsMessage message = new PimsMessage("IDS_W708", new string[0], "", "",
					new string[] { seq.Throughput, txt });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
				row[col] = 1;
			}
		}
		//==== need central slices for fractional inventories
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				string txts = seq.Name.Substring(1, 3);
				// Each main slice's characters 1-3 must exist as a UTILBUY row. A missing row is
				// added and also registered through Tags.AddUtility.
				PimsTableRow utbuyrow = utilbuy.Rows[txts];
				if (utbuyrow == null) {
					utilbuy.AddRow(txts);
					PimsUtility utility = Tags.AddUtility(txts, utilbuy);
					utility.Description = "SX Utility " + txts;
				}
			}
		}
		//==== compute the minimum horizons
		PimsTableColumn minc = bounds.AddColumn("MIN");
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Start > 0) {
				slice = seq.Name;
				PimsTableRow row = bounds.AddRow(slice);
				if (row.Text == "") {
					row.Text = slice;
				}
				double days = 0;
				foreach (PimsPeriod j in Tags.PeriodTagList) {
					// Spreads the start day count over periods as fractions in MIN columns until
					// the full count is covered. Example: Start 45 with two 30-day periods gives
					// 30/30 = 1.0, then 15/30 = 0.5.
					if (days < seq.Start) {
						dbl = seq.Start;
						dbl -= days;
						if (dbl > j.Length) {
							dbl = j.Length;
						}
						days += dbl;
						string whichcol = nameConcat("MIN", j.Name);
						PimsTableColumn col = bounds.AddColumn(whichcol);
						row[col] = dbl / j.Length;
					}
				}
			}
		}
		//==== SXMIP
		mip.AddColumn("LI");
		mip.AddColumn("UI");
		k = 0;
		PimsPeriod latest = null;
		// latest only receives the first period (k == 0), so the LI column exists for the first
		// period while UI columns exist for every period.
		foreach (PimsPeriod j in Tags.PeriodTagList) {
			txt = nameConcat("UI", j.Name);
			mip.AddColumn(txt);
			if (k == 0) {
				txt = nameConcat("LI", j.Name);
				mip.AddColumn(txt);
				latest = j;
			}
			k++;
		}
		//==== make rows and columns
		foreach (PimsTimeslice seq in seqs) {
			if (seq.Subslice == "") {
				slice = seq.Name;
				for (int m = 1; m <= 3; ++m) {
					if (m == 1) {
						txt = slice.Substring(0, 4) + "I" + slice.Substring(5);
					} else if (m == 2) {
						txt = slice.Substring(0, 4) + "J" + slice.Substring(5);
					} else {
						txt = slice.Substring(0, 4) + "L" + slice.Substring(5);
					}
					// Each main slice gets I, J and L rows in MIP with LI 0 and UI 1.
					PimsTableRow row = mip.AddRow(txt);
					row["LI"] = 0;
					row["UI"] = 1;
				}
				txt = "LI" + latest.Name;
				string whatrow = slice.Substring(0, 4) + "J" + slice.Substring(5);
				// The J row is fixed at 1 in the first period when the slice, or any sub-slice
				// pointing to it, has a positive Start. Otherwise its first-period upper limit is
				// set to 0.
				if (seq.Start > 0) {
					mip[whatrow, txt] = 1;
				} else {
					foreach (PimsTimeslice seq2 in seqs) {
						if (seq2.Subslice == slice && seq2.Start > 0) {
							mip[whatrow, txt] = 1;
						}
					}
				}
				if (mip[whatrow, txt] != 1) {
					txt = "UI" + latest.Name;
					mip[whatrow,txt] = 0;
				}
			}
		}
		//==== clear some stuff
		mip.ParseRowColTags();
		bool fixtargets = false;
		if (fixtargets && pinv != null) {
			PimsPeriod j = Tags.PeriodTagList[nPeriods - 1];
			string targcol = nameConcat("TARG", j.Name);
			foreach (PimsTableColumn col in pinv.Columns) {
				if (col.Name.Substring(0, 4) == "TARG" && col.Name != targcol) {
					foreach (PimsTableRow row in pinv.Rows) {
						row[col] = noValue;
					}
				}
			}
		}
		//==== scan for switches
		ArrayList tabs = new ArrayList();
		tabs.Add(rows);
		foreach (PimsTableSubmodel sub in Submodels) {
			if (!sub.IsDisabled) {
				tabs.Add(sub);
			}
		}
		// A switch row is one in ROWS or an enabled submodel whose name starts with L or G and has
		// C at index 4. It maps to slice S plus characters 1-6. Only the row's first positive
		// entered value is examined, because every branch breaks.
		foreach (PimsTable tab in tabs) {
			foreach (PimsTableRow row in tab.Rows) {
				txt = row.Name;
				if (txt.Length < 7) {
					continue;
				}
				if (txt.Substring(0, 1) != "L" && txt.Substring(0, 1) != "G") {
					continue;
				}
				if (txt.Substring(4, 1) != "C") {
					continue;
				}
				string pname = "S" + txt.Substring(1, 6);
				PimsTimeslice pseq = null;
				foreach (PimsTimeslice seq in seqs) {
					if (seq.Name == pname) {
						pseq = seq;
						break;
					}
				}
				if (pseq == null) {
					continue;
				}
				foreach (PimsTableColumn col in tab.Columns) {
					dbl = row[col];
					if (dbl == noValue || dbl <= 0) {
						continue;
					}
					// Spositive records which sign of row has a positive entry: the first letter
					// seen, or B once both L and G have been seen in either order.
					if (pseq.Spositive == "") {
						pseq.Spositive = txt.Substring(0, 1);
						break;
					}
					if (pseq.Spositive == "G") {
						if (txt.Substring(0, 1) != "L") {
							break;
						}
						pseq.Spositive = "B";
						break;
					}
					if (pseq.Spositive != "L") {
						break;
					}
					if (txt.Substring(0, 1) != "G") {
						break;
					}
					pseq.Spositive = "B";
					break;
				}
			}
		}
		foreach (PimsTimeslice seq in seqs) {
			// Idle slices count as having both, so they are never reported.
			if (seq.Idle) {
				seq.Spositive = "B";
			}
			// A slice seen only on L gets its G row reported, one seen only on G gets its L row
			// reported, and one never seen gets both rows reported.
			if (seq.Spositive != "B") {
				txt = "";
				string txt2 = "";
				if (seq.Spositive == "L") {
					txt = "G" + seq.Name.Substring(1);
				} else if (seq.Spositive == "G") {
					txt = "L" + seq.Name.Substring(1);
				} else if (seq.Spositive == "") {
					txt = "G" + seq.Name.Substring(1);
					txt2 = "L" + seq.Name.Substring(1);
				}
				PimsMessage message =
					new PimsMessage("IDS_E567", new string[1] { "SUBMODEL" }, "", "",
					new string[] { txt });
				PimsSession.Singleton.PimsMessages.Add(message);
				if (txt2 != "") {
					message =
						new PimsMessage("IDS_E567", new string[1] { "SUBMODEL" }, "", "",
						new string[] { txt2 });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
			}
		}
		//==== make sure every unit has at least one sub slice
		if (shutdown != null) {
			// Each SHUTDOWN unit must match the first four characters of at least one slice name,
			// or a warning names the unit.
			foreach (PimsTableThNormRow it in shutdown.Rows) {
				unit = it.TextValue("Unit");
				bool hasSlice = false;
				foreach (PimsTimeslice seq in seqs) {
					if (seq.Name.Substring(0, 4) == unit) {
						hasSlice = true;
						break;
					}
				}
				if (!hasSlice) {
					PimsMessage message =
						new PimsMessage("IDS_W567", new string[0], "", "",
						new string[] { unit });
					PimsSession.Singleton.PimsMessages.Add(message);
				}
			}
		}
	}
	#endregion
}
}
