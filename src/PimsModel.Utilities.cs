/*
 * Gives the model string tools for names and tags, checks on bounds and tables, and the build
 * steps that turn the RATIO table into equations in ROWS. Settings.ExtendedTags decides how tag
 * names are joined and how LOCTAGS rows are matched. GetLocalTag and GetGlobalTag translate a tag
 * in opposite directions through LOCTAGS and ALTTAGS. Warnings and errors go to the shared
 * PimsSession.Singleton.PimsMessages list rather than being thrown. AddCurveNonlin fills
 * m_CurveEqns and m_CurveVars as index-paired lists, and HandleCurveNonlin later reads them back
 * pair by pair.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Belnelia.SupplyChain.DotNet.Util;
using Belnelia.SupplyChain.PIMS.ManagedXLP;

namespace Belnelia.SupplyChain.PIMS.PimsModelData
{
	public partial class PimsModel : PimsGlobalObject
	{
		#region Now for the wide char locales

		/// <summary>
		/// With ExtendedTags on, empty parts are skipped and the rest are joined with ":"; with it
		/// off, every part is concatenated as is. Example: ("A", "", "B") gives "A:B" with extended
		/// tags and "AB" without.
		/// </summary>
		public string nameConcat1(params string[] msArgs)
		{
			string sRstring = "";

			//If extended tags is on then form a new tag with names seperated by :'s
			if (Settings.ExtendedTags)
			{
				for (int i = 0; i < msArgs.Length; i++)
				{
					if(msArgs[i].Length > 0)
					{
						sRstring = sRstring + msArgs[i] + ":";
					}
				}
				int len = sRstring.Length;
				// Drops the colon that was appended after the last kept part.
				sRstring = sRstring.Substring(0, len-1);
			}
			else
			{
				for (int i = 0; i < msArgs.Length; i++)
				{
					sRstring += msArgs[i];
				}
			}
			return sRstring;
		}

		/// <summary>
		/// A table counts as present only if it exists and has at least one row, so an empty table
		/// reports false here.
		/// </summary>
		public bool HaveTable(string tableName)
		{
			PimsTable tblToCheck = GetTable(tableName);

			if (tblToCheck == null)
			{
				return false;
			}

			if (tblToCheck.Rows.RowList.Count == 0)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Accepts only the ASCII digits 0 to 9, so a sign, decimal point or space makes the result
		/// false. "12" is true, while "-1", "1.5" and "" are all false.
		/// </summary>
		public bool isNumber(string str)
		{
			if (str.Length == 0)
			{
				return false;
			}

			for (int i = 0; i < str.Length; ++i)
			{
                string sChar = str.Substring(i, 1);
				if( sChar != "0" && sChar != "1" && sChar != "2" && sChar != "3"
					&& sChar != "4" && sChar != "5" && sChar != "6" && sChar != "7"
					&& sChar != "8" && sChar != "9")
						return  false;
			}
            return  true;
		}

		/// <summary>
		/// True as soon as any one character is +, -, *, / or ^; an empty string is false.
		/// </summary>
		public bool ContainsOperator(string str)
		{
			if(str.Length == 0)
			{
				return false;
			}

			for (int i = 0; i < str.Length; ++i)
			{
                string sChar = str.Substring(i, 1);
				if(sChar == "+" || sChar == "-" || sChar == "*" || sChar == "/" || sChar == "^")
						return  true;
			}
			return  false;
		}

		/// <summary>
		/// Checks BUY columns starting with IPRIC and then SELL columns starting with ICOST, and
		/// returns true on the first entry that is not 1e+30.
		/// </summary>
		public bool HaveInfeasibilityBreakers()
		{
			string tableName;
			string tag;
			PimsTable infeasibilityBreakerTable;

			for (int k = 0; k < 2; k++)
			{
				if (k == 0)
				{
					tableName = "BUY";
					tag = "IPRIC";
				}
				else
				{
					tableName = "SELL";
					tag = "ICOST";
				}

				infeasibilityBreakerTable = GetTable(tableName);
				// A missing BUY table returns false at once, before SELL is looked at.
				if (infeasibilityBreakerTable == null)
				{
					return false;
				}

				foreach (PimsTableColumn buyColumn in infeasibilityBreakerTable.Columns)
				{
					// The length check guards Substring(0, 5); both tags are exactly five
					// characters long.
					if (buyColumn.Name.Length >= tag.Length && buyColumn.Name.Substring(0, 5) == tag)
					{
						foreach (PimsTableRow col in buyColumn.SparseRowEntries)
						{
							// An entry of 1e+30 is treated as blank, so only a real value counts.
							if (col[buyColumn] != 1e+30)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		// This method changes the name of a cut_A to a cut_B when .MASTER is broken.

		public string segregateCut(string sCut, int iPool)
		{
			// Pool numbers below 2 keep the cut name unchanged.
			if (iPool < 2)
			{
				return sCut;
			}
			// For a higher pool, the last character of the cut name is replaced with
			// usePoolChar[iPool - 1]. For example, "CUTA" with iPool 3 ends in usePoolChar[2].
			string sSuffix = usePoolChar[iPool - 1].ToString();

			return sCut.Substring(0, sCut.Length - 1) + sSuffix;
		}

		//+-------------------------------------------------------------------------
		//|   Abstract:   Creates a new qual. Modifies a given quality tag to
		//|               create a new .LP quality tag.
		//|   Parameters: string   - qual tag of the original quality
		//|   Returns:    string   - qual tag of the new quality
		//|   Throws:     NONE
		//+-------------------------------------------------------------------------
		public string FindNewQual(string sQual)
		{
			// Needs sQual to have at least two characters. The first candidate is "d" plus the
			// first two characters, so "SUL" gives "dSU". Each free candidate is added to m_Tags
			// before it is returned.
			string newQual = "d" + sQual.Substring(0, 2);
			PimsQuality qualExists;

			qualExists = m_Tags.Qualities(newQual);
			if (qualExists == null)
			{
				m_Tags.AddQuality(newQual, ASSAYLIB);
				return newQual;
			}

			// The second candidate is the all-lowercase form, for example "dsu".
			newQual = newQual.ToLower();

			qualExists = m_Tags.Qualities(newQual);
			if (qualExists == null)
			{
				m_Tags.AddQuality(newQual, ASSAYLIB);
				return newQual;
			}

			// Advances the third character through 20 successive char codes ("dsv", "dsw", ...).
			// Then, keeping the third character from the last of those tries, it advances the
			// second character 20 times. This gives at most 40 more candidates.
			for (int k = 2; k > 0; k--)
			{
				char tagChar = newQual.Substring(k, 1)[0];
				for (int l = 0; l < 20; l++)
				{
					tagChar = (char)(tagChar + 1);
					if (k == 2)
						newQual = newQual.Substring(0, 2) + tagChar;
					else
						newQual = newQual.Substring(0, 1) + tagChar + newQual.Substring(2, 1);

					qualExists = m_Tags.Qualities(newQual);

					if (qualExists == null)
					{
						m_Tags.AddQuality(newQual, ASSAYLIB);
						return newQual;
					}
				}
			}
			// When all candidates are taken, the last one tried is returned without being added to
			// m_Tags.
			return newQual;
		}

		/// <summary>
		/// True if any of the first nCount characters is an ASCII letter (A-Z or a-z); a count of
		/// zero or less is also true. nCount must not exceed the length of sArg.
		/// </summary>
		public bool caseAble(string sArg, int nCount)
		{
			char cArg;
			int nArg;

			if (nCount <= 0)
			{
				return true;
			}

			for (int i = 0; i < nCount; i++)
			{
				cArg = sArg[i];
				nArg = cArg;
				if ((nArg >= 65 && nArg <= 90) || (nArg >= 97 && nArg <= 122))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Right-aligns a number in a field of nWide characters. Example: 3.14159 with width 8 and
		/// 2 decimals gives "    3.14".
		/// </summary>
		public string padDouble(double dVal, int nWide, int nDecimals)
		{
			string formatSpec;
			string str;
			int len;
			string nSpaces;

			formatSpec = "F" + nDecimals.ToString();
			str = dVal.ToString(formatSpec);
			len = str.Length;
			// If the fixed-decimal text fills the width, the default ToString form is used
			// instead. For example, 123456.789 with width 6 and 2 decimals becomes "123456.789",
			// which is then cut to "123456".
			if (len >= nWide)
			{
				str = dVal.ToString();
				len = str.Length;
			}

			// The padding source holds 55 spaces, so nWide - len must stay within that.
			nSpaces = "                                                       ";
			if (nWide > len)
			{
				str = nSpaces.Substring(0, nWide - len) + str;
			}
			else
			{
				// A value that is still too wide is truncated on the right, not rounded.
				str = str.Substring(0, nWide);
			}

			return str;
		}

		/// <summary>
		/// Swaps the case of each ASCII letter among the first nCount characters by adding or
		/// subtracting 32 from its code; other characters are kept. Example: ("aB1", 2) gives
		/// "Ab1".
		/// </summary>
		public string changeCase(string sArg, int nCount)
		{
			char cArg;
			int nArg;

			if (nCount <= 0)
			{
				return sArg;
			}

			// Works on a copy, so sArg itself is unchanged.
			System.Text.StringBuilder newString = new System.Text.StringBuilder(sArg);

			for (int i = 0; i < nCount; i++)
			{
				cArg = sArg[i];
				nArg = cArg;
				if ((nArg >= 65 && nArg <= 90) || (nArg >= 97 && nArg <= 122))
				{
					if (nArg >= 65 && nArg <= 90)
					{
						nArg = nArg + 32;
					}
					else
					{
						nArg = nArg - 32;
					}
					cArg = (char)nArg;
					newString[i] = cArg;
				}

			}
			return newString.ToString();
		}

		/// <summary>
		/// Passes everything through to MathLib.Interpolate, including both out values and the
		/// result code.
		/// </summary>
		public static InterpolationResult Interpolate(double[] xArray, double[] yArray, int nCount,
													  double dX, out double dY,out double dYbydX)
		{
			return MathLib.Interpolate(xArray, yArray, nCount,dX, out dY, out dYbydX);
		}

		/// Set a lower tolerance lower than the given value
		//+-------------------------------------------------------------------------
		//|   Abstract:   Set a lower tolerance lower than the given value
		//|   Parameters:
		//|   Returns:    NONE
		//|   Throws:     NONE
		//+-------------------------------------------------------------------------
		public double SetBound(double dValue, double dTol, bool bLower)
		{
			// Used when the tolerance move would cross or reach zero, so the bound keeps its sign.
			const double PENALTY = 0.01;

			// Zero and the ±1e+20 and ±1e+30 values are returned untouched, so infinite-style
			// bounds are never shifted.
			if (dValue == 0 || dValue == 1e+30 || dValue == -1e+30 ||
				dValue == -1e+20 || dValue == 1e+20)
			{
				return dValue;
			}

			// Moves the value away from its current position by the fraction dTol of its size:
			// down when bLower is true, up otherwise. Example: 10 with dTol 0.05, lower, gives
			// 9.5.
			double dTolerance = Math.Abs(dValue) * dTol;
			if (bLower)
			{
				// A product of zero or less means the shifted value would change sign or reach
				// zero. In that case the move is 1% instead: 10 with dTol 1.5 would give -5, so
				// 9.9 is used.
				if ((dValue - dTolerance) * dValue > 0)
				{
					dValue = dValue - dTolerance;
				}
				else
				{
					dValue = dValue - Math.Abs(dValue) * PENALTY;
				}
			}
			else
			{
				if ((dValue + dTolerance) * dValue > 0)
				{
					dValue = dValue + dTolerance;
				}
				else
				{
					dValue = dValue + Math.Abs(dValue) * PENALTY;
				}
			}
			return dValue;
		}

		/// <summary>
		/// Fix the given upper and lower bounds if it is much small than given tolerance
		/// </summary>
		/// <param name="dMin">The lower limit</param>
		/// <param name="dMax">The Upper limit</param>
		//+-------------------------------------------------------------------------
		//|   Abstract:   Fix the given upper and lower bounds if it is much small than given tolerance
		//|   Parameters:
		//|   Returns:    NONE
		//|   Throws:     NONE
		//+-------------------------------------------------------------------------
		public bool FixBound(double dMin, double dMax)
		{
			const double TOLERANCE = 1e-6;

			// Relative width test. Adding 1 to the denominator keeps it at least 1, so near zero
			// the test is absolute. Example: 100 and 100.00005 give about 4.95e-7, below 1e-6, so
			// the bounds count as equal.
			if (Math.Abs(dMax - dMin) / (1 + Math.Max(Math.Abs(dMin),Math.Abs(dMax))) < TOLERANCE)
			{
				return true;
			}
			return false;
		}

		/// Returns whether the column is a EveryPeriod free column or not
		//+-------------------------------------------------------------------------
		//|   Abstract:   Returns if the column is a EveryPeriod Free Column
		//|   Parameters:
		//|   Returns:    bool
		//|   Throws:     NONE
		//+-------------------------------------------------------------------------
		public bool IsFreeColumn(string strColName)
		{
			// True only when the exact column name is in FreeColumns.
			if (FreeColumns.Contains(strColName))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public void PrintClock(string msg)
		{
			DateTime localtime = DateTime.Now;
			// Stamps the message with local time in the current culture's default format.
			string clockTime = localtime.ToString() + " : " + msg;
			// Sent as a warning-coded message (IDS_W000) to the session message list, not to the
			// console.
			PimsMessage pimsMsg = new PimsMessage("IDS_W000", new string[] { }, "", "", new string[] { clockTime });
			PimsSession.Singleton.PimsMessages.Add(pimsMsg);
		}

		public void HandleCurveNonlin(XLPManager pXLP)
		{
			// Relies on m_CurveEqns and m_CurveVars having the same length and order. Each
			// recorded pair gets a zero coefficient in the XLP matrix.
			for (int itCurve = 0; itCurve < m_CurveEqns.Count; itCurve++)
			{
				pXLP.SetLinearNonZeroEntry(m_CurveEqns[itCurve], m_CurveVars[itCurve], 0);
			}
		}

		/// <summary>
		/// Appends to both lists together so the index pairing used by HandleCurveNonlin stays
		/// aligned. Pairs must be added before HandleCurveNonlin runs.
		/// </summary>
		internal void AddCurveNonlin(XLPEquation pEqn, XLPVariable pVar)
		{
			m_CurveEqns.Add(pEqn);
			m_CurveVars.Add(pVar);
		}

		/// <summary>
		/// Returns substring starting at specified start character and of specified length
		/// If start character position exceeds input string length, an empty string is returned
		/// If specified length exceeds input string, a substring starting at specfied start character
		/// and till end of the input string is returned.
		/// Will throw <see cref="ArgumentOutOfRangeException">ArgumentOutOfRangeException</see> if nStart < 0
		///
		/// Quoting from IDeveloper:
		/// Substring ( character-expression start [, int-expression-1 [, int-expression-2]] )
		/// Returns substring:
		/// character-expression - A string expression
		/// int-expression-1     - Character position where extraction a substring occurs
		/// int-expression-2     - Number of characters to extract
		///
		/// Extracts the substring starting at int-expression-1 for up to int-expression-2
		/// characters. If int-expression-1 exceeds the length of character-expression the function
		/// returns an empty string (""). If int-expression-2 exceeds the length of character-expression,
		/// the function extracts from int-expression-1 to the end of the string.
		/// If you omit int-expression-2, Substring extracts to the end of character-expression.
		/// </summary>
		/// <param name="inputString"></param>
		/// <param name="nStart"></param>
		/// <param name="nLen"></param>
		private static string PimsSubstring(string inputString, int nStart, int nLen)
		{
			int nSrcLen = inputString.Length;
			if (nStart >= nSrcLen)
			{
				return "";
			}

			// Math.Min clamps the length to what remains. Example: ("ABCDE", 3, 10) gives "DE",
			// and a start of 5 gives "".
			return inputString.Substring(nStart, Math.Min(nLen, nSrcLen - nStart));
		}

		public string GetLocalTag(string strTag, PimsModel pModel)
		{
			// Translation is skipped unless this model has a LOCTAGS table or pModel has an
			// ALTTAGS table.
			if (!HaveTable(TableNames.LOCTAGS) && !pModel.HaveTable(TableNames.ALTTAGS))
			{
				return strTag;
			}

			const string emptyString = "";
			string calledModelTag = emptyString;
			string tag = pModel.Name;

			// Maps a global tag to the tag it has in model pModel, using this model's LOCTAGS
			// table; the first matching row wins.
			if (HaveTable(TableNames.LOCTAGS))
			{
				foreach (PimsTableRow r in LOCTAGS.Rows)
				{
					// Extended tags: the row text must equal strTag, and the row's second field
					// must equal the called model's name. The first field is then the local tag.
					if (Settings.ExtendedTags && r.Text == strTag)
					{
						if (r.Field[1] == tag)
						{
							calledModelTag = r.Field[0];
						}
					}
					else if (!Settings.ExtendedTags && r.Text.Length > 2 &&
						r.Text.Substring(0, 3) == strTag &&
						r.Name.Length == 4 && r.Name.Substring(3, 1) == tag)
					{
						calledModelTag = r.Name.Substring(0, 3);
					}
					if (calledModelTag != emptyString)
					{
						break;
					}
				}
			}

			// With no LOCTAGS match, the tag passes through unchanged.
			if (calledModelTag == emptyString)
			{
				calledModelTag = strTag;
			}

			PimsMaterial material = pModel.Tags.Materials(calledModelTag);
			PimsAltTag tagFound = pModel.Tags.AltMatTags(calledModelTag);
			// An alternate tag in pModel is replaced by its material's name. The original stays
			// only when that material is crude and the local material is missing or also crude.
			if (tagFound != null)
			{
				if (!tagFound.Material.IsCrude || (material != null && !material.IsCrude))
				{
					calledModelTag = tagFound.Material.Name;
				}
			}

			return calledModelTag;
		}

		/// <summary>
		/// Reverse of GetLocalTag: turns a tag of model pModel into this model's tag. Alternate
		/// tags are resolved first, so LOCTAGS is searched with the material name.
		/// </summary>
		public string GetGlobalTag(string strTag, PimsModel pModel)
		{
			if (!HaveTable(TableNames.LOCTAGS) && !pModel.HaveTable(TableNames.ALTTAGS))
			{
				return strTag;
			}

			const string emptyString = "";
			string globalTag = emptyString;
			string tag = pModel.Name;
			string altTagName = emptyString;

			PimsAltTag tagFound = pModel.Tags.AltMatTags(strTag);
			if (tagFound != null)
			{
				altTagName = tagFound.Material.Name;
				strTag = altTagName;
			}
			if (HaveTable(TableNames.LOCTAGS))
			{
				foreach (PimsTableRow r in LOCTAGS.Rows)
				{
					// Extended tags match on the row's material and model field and return the row
					// text.
					if (Settings.ExtendedTags && r.Material.Value == strTag)
					{
						if (r.Field[1] == tag)
						{
							globalTag = r.Text;
						}
					}
					else if (!Settings.ExtendedTags && r.Name.Length > 2 &&
						r.Name.Substring(0, 3) == strTag && r.Name.Length == 4 &&
						r.Name.Substring(3, 1) == tag)
					{
						globalTag = r.Text;
					}
					if (globalTag != emptyString)
					{
						break;
					}
				}
			}

			// Falls back to strTag, which by now may already hold the alternate tag's material
			// name.
			if (globalTag == emptyString)
			{
				globalTag = strTag;
			}

			return globalTag;
		}

		//+-------------------------------------------------------------------------
		//|   Abstract:   Takes the necessary information from the RATIO table and
		//|               builds equations to ensure ratio specs are observed.
		//|               It is assumed that either materials in purchase-sell activities
		//|               are columns.
		//|   Parameters:
		//|   Returns:    NONE
		//|   Throws:     NONE
		//+-------------------------------------------------------------------------
		public void AddRatios()
		{
			// For each RATIO column, the first non-blank row is the reference. Each later
			// non-blank row becomes one ROWS equation tying its activity to the reference
			// activity.
			if (!HaveTable(TableNames.RATIO))
			{
				return;
			}

			PimsTable ratioTable = RATIO;
			PimsTable specificMarketTable = MainModel.DEMALLOC;
			PimsTable rows = ROWS;

			PimsTableRow r;
			PimsTableColumn c;

			List<string> ratioNames = new List<string>();

			// A value of 0 or 1e+30 counts as blank throughout this method.
			foreach (PimsTableColumn column in ratioTable.Columns)
			{
				bool bSingle = true;
				bool bMulti = true;
				// In periodic models a column must use either only unperioded rows (blank or ".")
				// or only perioded rows. bMulti is cleared by perioded entries and bSingle by
				// unperioded ones.
				if (IsPeriodic)
				{
					foreach (PimsTableRow tmpRatio in ratioTable.Rows)
					{
						if (tmpRatio[column] != 1e+30 && tmpRatio[column] != 0)
						{
							if (tmpRatio.Period.Value == null || tmpRatio.Period.Value == ".")
							{
								bSingle = false;
							}
							else
							{
								bMulti = false;
							}
						}
					}

					// Equal flags mean the column is mixed, or has no entries at all. Either way
					// warning IDS_W648 is issued and the column is skipped.
					if (bSingle == bMulti)
					{
						PimsMessage msg = new PimsMessage("IDS_W648", new string[] { TableNames.RATIO }, "", column.Name,
														  new string[] { TableNames.RATIO, column.Name, TableNames.RATIO });
						PimsSession.Singleton.PimsMessages.Add(msg);
						continue;
					}
				}
				else
				{
					// Non-periodic models leave bMulti true, so they take the per-period branches
					// below.
					bSingle = false;
				}

				// tmp becomes the reference row, and its value becomes the divisor for the
				// reference side of every equation.
				PimsTableRow tmp = null;
				double denominator = 1;
				foreach (PimsTableRow tmpRatio in ratioTable.Rows)
				{
					if (tmpRatio[column] != 1e+30 && tmpRatio[column] != 0)
					{
						tmp = tmpRatio;
						denominator = tmpRatio[column];
						break;
					}
				}
				if (tmp == null)
				{
					continue;
				}

				// Skips every row up to and including the reference row, so only later rows are
				// paired with it.
				bool bNum = true;
				foreach (PimsTableRow tmpRatio in ratioTable.Rows)
				{
					if (bNum)
					{
						if (tmpRatio == tmp)
							bNum = false;
						continue;
					}

					// Each pair gives coefficients 1/reference and -1/value. Example: reference 2
					// and value 3 give 0.5 and -0.3333, so activity1/2 equals activity2/3.
					if (tmpRatio[column] != 1e+30 && tmpRatio[column] != 0)
					{

						PimsMaterial mat1 = MainModel.Tags.Materials(tmp.Field[1]);
						PimsMaterial mat2 = MainModel.Tags.Materials(tmpRatio.Field[1]);

						// This path is taken only when this model is the global main model and the
						// row's type code is 155. It builds columns from demand-allocation market
						// tags instead of plain row fields.
						if (MainModel.IsGlobal && MainModel.Name == Name && tmpRatio.RowTypeCode == 155)
						{
							string sMC1 = "";
							string sSP1 = "";
							string sPD1 = "";
							string sMC2 = "";
							string sSP2 = "";
							string sPD2 = "";
							if (mat1 != null && mat2 != null)
							{
								bool bFound1 = false;
								bool bFound2 = false;
								// Finds the first market tag of the reference material that has a
								// DEMALLOC row passing the user, plant and material filters. A
								// DEMALLOC material equal to Keys[131] passes for any material.
								foreach (string marketTag in mat1.MarketTags)
								{
									foreach (PimsTableRow demandAlloc in specificMarketTable.Rows)
									{
										if (demandAlloc.User.Value != marketTag)
											continue;
										if (IsGlobal && tmp.RowTypeCode == 155 && !tmp.User.Contains(marketTag))
											continue;
										if (!IsGlobal && !demandAlloc.Plant.Contains(tmp.Plant))
											continue;
										if (demandAlloc.Material != Keys[131] && demandAlloc.Material != mat1.Name)
											continue;

										sMC1 = marketTag;
										if (IsGlobal)
										{
											sSP1 = tmp.Plant;
										}
										// Multi-period columns need only a market match.
										// Single-period columns also need the reference row's
										// period to exist in PeriodTagList, or else the next
										// market tag is tried.
										if (bMulti)
										{
											bFound1 = true;
											break;
										}
										if (!IsPeriodic || !bSingle)
											break;
										foreach (PimsPeriod period in Tags.PeriodTagList)
										{
											if (period.PeriodName != tmp.Period.Value)
												continue;
											sPD1 = period.PeriodName;
											bFound1 = true;
											break;
										}

										break;
									}
									if (bFound1)
										break;
								}

								// The same search is repeated for the paired material, using that
								// row's own user and plant.
								foreach (string marketTag in mat2.MarketTags)
								{
									foreach (PimsTableRow demandAlloc in specificMarketTable.Rows)
									{
										if (demandAlloc.User.Value != marketTag)
											continue;
										if (IsGlobal && tmpRatio.RowTypeCode == 155 && !tmpRatio.User.Contains(marketTag))
											continue;
										if (!IsGlobal && !demandAlloc.Plant.Contains(tmpRatio.Plant))
											continue;
										if (demandAlloc.Material != Keys[131] && demandAlloc.Material != mat2.Name)
											continue;

										sMC2 = marketTag;
										if (IsGlobal)
										{
											sSP2 = tmpRatio.Plant;
										}
										if (bMulti)
										{
											bFound2 = true;
											break;
										}
										if (!IsPeriodic || !bSingle)
											break;
										foreach (PimsPeriod period in Tags.PeriodTagList)
										{
											if (period.PeriodName != tmpRatio.Period.Value)
												continue;
											sPD2 = period.PeriodName;
											bFound2 = true;
											break;
										}

										break;
									}
									if (bFound2)
										break;
								}

								// The equation is written only when both materials found a market;
								// otherwise the pair adds nothing.
								if (bMulti && bFound1 && bFound2)
								{
									foreach (PimsPeriod period in Tags.PeriodTagList)
									{
										string ratioRowName = nameConcat("E", column.Name, mat2.Name, period.PeriodName, sSP2);
										string ratioColName1 = nameConcat(KeyTable.LPColumnPrefixTable[214],
																		  mat1.Name, sMC1, period.PeriodName, sSP1);
										string ratioColName2 = nameConcat(KeyTable.LPColumnPrefixTable[214],
																		  mat2.Name, sMC2, period.PeriodName, sSP2);
										// When a row name is taken, the first 1, 2, then 3
										// characters of the material tag are lowercased and passed
										// as a separate name part. Example: "ABC" becomes
										// "a"+"BC", then "ab"+"C", then "abc"+"".
										int count = 1;
										while (ratioNames.Contains(ratioRowName) && count < 4)
										{
											ratioRowName = nameConcat("E", column.Name, mat2.Name.Substring(0, count).ToLower(), mat2.Name.Substring(count), period.PeriodName, sSP2);
											count++;
										}
										// If the loop stopped before count reached 4, the name is
										// free. At 4 it is used only if the last variant is free;
										// otherwise the equation is dropped.
										if (count != 4 || !ratioNames.Contains(ratioRowName))
										{
											r = rows.AddRow(ratioRowName);
											ratioNames.Add(ratioRowName);
											c = rows.AddColumn(ratioColName1);
											r[c] = 1 / denominator;
											// The second column is added only when sMC2 is among
											// the paired material's market tags.
											if (mat2.MarketTags.Contains(sMC2))
											{
												c = rows.AddColumn(ratioColName2);
												r[c] = -1 / tmpRatio[column];
											}
										}
									}
								}
								else if (bSingle && bFound1 && bFound2)
								{
									string ratioRowName = nameConcat("E", column.Name, mat2.Name, sPD2, sSP2);
									string ratioColName1 = nameConcat(KeyTable.LPColumnPrefixTable[214],
																	  mat1.Name, sMC1, sPD1, sSP1);
									string ratioColName2 = nameConcat(KeyTable.LPColumnPrefixTable[214],
																	  mat2.Name, sMC2, sPD2, sSP2);
									int count = 1;
									while (ratioNames.Contains(ratioRowName) && count < 4)
									{
										ratioRowName = nameConcat("E", column.Name, mat2.Name.Substring(0, count).ToLower(), mat2.Name.Substring(count), sPD2, sSP2);
										count++;
									}
									if (count != 4 || !ratioNames.Contains(ratioRowName))
									{
										r = rows.AddRow(ratioRowName);
										ratioNames.Add(ratioRowName);
										c = rows.AddColumn(ratioColName1);
										r[c] = 1 / denominator;
										if (mat2.MarketTags.Contains(sMC2))
										{
											c = rows.AddColumn(ratioColName2);
											r[c] = -1 / tmpRatio[column];
										}
									}
								}

							}
						}
						else
						{
							// The remaining paths build columns from the row fields (prefix,
							// material, period, plant), with one equation per model period for
							// multi-period columns.
							if (bMulti)
							{
								foreach (PimsPeriod period in Tags.PeriodTagList)
								{
									string ratioRowName = nameConcat("E", column.Name, tmpRatio.Field[1], period.PeriodName, tmpRatio.Plant);
									int count = 1;
									while (ratioNames.Contains(ratioRowName) && count < 4)
									{
										ratioRowName = nameConcat("E", column.Name, tmpRatio.Field[1].Substring(0, count).ToLower(), tmpRatio.Field[1].Substring(count),
																  period.PeriodName, tmpRatio.Plant);
										count++;
									}
									if (count != 4 || !ratioNames.Contains(ratioRowName))
									{
										r = rows.AddRow(ratioRowName);
										ratioNames.Add(ratioRowName);

										// When the main model is global and the reference row's
										// prefix is Keys[63], columns come from the BAGFXD key
										// with each matching DEMALLOC user for this plant. Both
										// materials must be known for this.
										if (MainModel.IsGlobal && tmp.Field[0] == Keys[63] && mat1 != null && mat2 != null)
										{
											string colPrefix = nameConcat(Keys[(int)ModelKeyValues.BAGFXD], tmp.Field[1]);
											foreach (string marketTag in mat1.MarketTags)
											{
												foreach (PimsTableRow demandAlloc in specificMarketTable.Rows)
												{
													if (demandAlloc.User.Value != marketTag)
														continue;
													if (!demandAlloc.Plant.Contains(Name))
														continue;
													if (demandAlloc.Material != Keys[131] && demandAlloc.Material != mat1.Name)
														continue;
													c = rows.AddColumn(nameConcat(colPrefix, demandAlloc.User.Value, period.PeriodName));
													r[c] = 1 / denominator;
												}
											}
											colPrefix = nameConcat(Keys[(int)ModelKeyValues.BAGFXD], tmpRatio.Field[1]);
											foreach (string marketTag in mat2.MarketTags)
											{
												foreach (PimsTableRow demandAlloc in specificMarketTable.Rows)
												{
													if (demandAlloc.User.Value != marketTag)
														continue;
													if (!demandAlloc.Plant.Contains(Name))
														continue;
													if (demandAlloc.Material != Keys[131] && demandAlloc.Material != mat2.Name)
														continue;
													c = rows.AddColumn(nameConcat(colPrefix, demandAlloc.User.Value, period.PeriodName));
													r[c] = -1 / tmpRatio[column];
												}
											}
										}
										else
										{
											// The default pair of columns: reference row fields
											// plus the loop period, then the paired row fields
											// plus the same period.
											c = rows.AddColumn(nameConcat(tmp.Field[0], tmp.Field[1], period.PeriodName, tmp.Plant));
											r[c] = 1 / denominator;

											c = rows.AddColumn(nameConcat(tmpRatio.Field[0], tmpRatio.Field[1], period.PeriodName, tmpRatio.Plant));
											r[c] = -1 / tmpRatio[column];
										}
									}
								}
							}
							else if (bSingle)
							{
								string ratioRowName = nameConcat("E", column.Name, tmpRatio.Field[1], tmpRatio.Period, tmpRatio.Plant);
								int count = 1;
								while (ratioNames.Contains(ratioRowName) && count < 4)
								{
									ratioRowName = nameConcat("E", column.Name, tmpRatio.Field[1].Substring(0, count).ToLower(),
															  tmpRatio.Field[1].Substring(count), tmpRatio.Period,
															  tmpRatio.Plant);
									count++;
								}
								if (count != 4 || !ratioNames.Contains(ratioRowName))
								{
									r = rows.AddRow(ratioRowName);
									ratioNames.Add(ratioRowName);
									if (MainModel.IsGlobal && tmp.Field[0] == Keys[63] && mat1 != null && mat2 != null)
									{
										string colPrefix = nameConcat(Keys[(int)ModelKeyValues.BAGFXD], tmp.Field[1]);
										foreach (string marketTag in mat1.MarketTags)
										{
											foreach (PimsTableRow demandAlloc in specificMarketTable.Rows)
											{
												if (demandAlloc.User.Value != marketTag)
													continue;
												if (!demandAlloc.Plant.Contains(Name))
													continue;
												if (demandAlloc.Material != Keys[131] && demandAlloc.Material != mat1.Name)
													continue;
												c = rows.AddColumn(nameConcat(colPrefix, demandAlloc.User.Value, tmp.Period));
												r[c] = 1 / denominator;
											}
										}

										colPrefix = nameConcat(Keys[(int)ModelKeyValues.BAGFXD], tmpRatio.Field[1]);
										foreach (string marketTag in mat2.MarketTags)
										{
											foreach (PimsTableRow demandAlloc in specificMarketTable.Rows)
											{
												if (demandAlloc.User.Value != marketTag)
													continue;
												if (!demandAlloc.Plant.Contains(Name))
													continue;
												if (demandAlloc.Material != Keys[131] && demandAlloc.Material != mat2.Name)
													continue;
												c = rows.AddColumn(nameConcat(colPrefix, demandAlloc.User.Value, tmpRatio.Period));
												r[c] = -1 / tmpRatio[column];
											}
										}
									}
									else
									{
										c = rows.AddColumn(nameConcat(tmp.Field[0], tmp.Field[1], tmp.Period, tmp.Plant));
										r[c] = 1 / denominator;

										c = rows.AddColumn(nameConcat(tmpRatio.Field[0], tmpRatio.Field[1], tmpRatio.Period, tmpRatio.Plant));
										r[c] = -1 / tmpRatio[column];
									}
								}
							}
						}
					}
				}
			}
		}

		public void bldAllTables()
		{
			// Ensures each table in this list exists, creating any that are missing. Global models
			// also get GSUPPLY and DINV.
			ArrayList tmpAL = new ArrayList();
			tmpAL.Add(TableNames.ABML);
			tmpAL.Add(TableNames.ABMLMAP);
			tmpAL.Add(TableNames.ABMLOPT);
			tmpAL.Add(TableNames.ABMLSUBF);
			tmpAL.Add(TableNames.ACCUQUAL);
			tmpAL.Add(TableNames.ADDITIVE);
			tmpAL.Add(TableNames.ADDLEVS);
			tmpAL.Add(TableNames.ALTTAGS);
			tmpAL.Add(TableNames.ASSAYLIB);
			tmpAL.Add(TableNames.ASSAYS);
			tmpAL.Add(TableNames.ATMDISTL);
			tmpAL.Add(TableNames.BLENDS);
			tmpAL.Add(TableNames.BLNCAP);
			tmpAL.Add(TableNames.BLNMIX);
			tmpAL.Add(TableNames.BLNPROP);
			tmpAL.Add(TableNames.BLNSPEC);
			tmpAL.Add(TableNames.BLNTARG);
			tmpAL.Add(TableNames.BOUNDS);
			tmpAL.Add(TableNames.BUY);
			tmpAL.Add(TableNames.CAPS);
			tmpAL.Add(TableNames.CRDALLOC);
			tmpAL.Add(TableNames.CRDBLEND);
			tmpAL.Add(TableNames.CRDCUTS);
			tmpAL.Add(TableNames.CRDDISTL);
			tmpAL.Add(TableNames.CRDMIX);
			tmpAL.Add(TableNames.CRDPCALC);
			tmpAL.Add(TableNames.CRDPOOLS);
			tmpAL.Add(TableNames.CRDQUAL);
			tmpAL.Add(TableNames.CRDTANKS);
			tmpAL.Add(TableNames.CURVE);
			tmpAL.Add(TableNames.GASES);
			tmpAL.Add(TableNames.GASPLANT);
			tmpAL.Add(TableNames.GROUPS);
			tmpAL.Add(TableNames.INDEX);
			tmpAL.Add(TableNames.INITSUSC);
			tmpAL.Add(TableNames.INTERACT);
			tmpAL.Add(TableNames.MICROCUT);
			tmpAL.Add(TableNames.MIP);
			tmpAL.Add(TableNames.NCRDCUTS);
			tmpAL.Add(TableNames.NCRDROWS);
			tmpAL.Add(TableNames.NCUTPOOL);
			tmpAL.Add(TableNames.NEWCUT);
			tmpAL.Add(TableNames.NLPROP);
			tmpAL.Add(TableNames.NONLIN);
			tmpAL.Add(TableNames.PBLNMIX);
			tmpAL.Add(TableNames.PBLNPER);
			tmpAL.Add(TableNames.PBLNSPEC);
			tmpAL.Add(TableNames.PBONUS);
			tmpAL.Add(TableNames.PCALC);
			tmpAL.Add(TableNames.PCALCB);
			tmpAL.Add(TableNames.PDIST);
			tmpAL.Add(TableNames.PERIODS);
			tmpAL.Add(TableNames.PGUESS);
			tmpAL.Add(TableNames.PINV);
			tmpAL.Add(TableNames.PRNTABS);
			tmpAL.Add(TableNames.PROCLIM);
			tmpAL.Add(TableNames.PROPRNG);
			tmpAL.Add(TableNames.PSPAN);
			tmpAL.Add(TableNames.RATIO);
			tmpAL.Add(TableNames.RECURSE);
			tmpAL.Add(TableNames.REPORT);
			tmpAL.Add(TableNames.RFG);
			tmpAL.Add(TableNames.ROWS);
			tmpAL.Add(TableNames.SCALE);
			tmpAL.Add(TableNames.SWING);
			tmpAL.Add(TableNames.TABLIB);
			tmpAL.Add(TableNames.UNITS);
			tmpAL.Add(TableNames.UPOOL);
			tmpAL.Add(TableNames.UTILBUY);
			tmpAL.Add(TableNames.UTILSEL);
			tmpAL.Add(TableNames.VACDISTL);
			tmpAL.Add(TableNames.VPOOL);
			tmpAL.Add(TableNames.WSPECS);

			if (IsGlobal)
			{
				tmpAL.Add(TableNames.GSUPPLY);
				tmpAL.Add(TableNames.DINV);
			}
			foreach (string t in tmpAL)
			{
				// The returned table is not used; the call is made only for its effect of creating
				// the table.
				PimsTable bldT = GetCreateTable(t);
			}

			// The second list gets default columns. HaveTable needs rows, so tables that were just
			// created and are still empty are skipped.
			tmpAL = new ArrayList();

			tmpAL.Add(TableNames.BUY);
			tmpAL.Add(TableNames.CAPS);
			tmpAL.Add(TableNames.DINV);
			tmpAL.Add(TableNames.MIP);
			tmpAL.Add(TableNames.PERIODS);
			tmpAL.Add(TableNames.PINV);
			tmpAL.Add(TableNames.PROCLIM);
			tmpAL.Add(TableNames.REPORT);
			tmpAL.Add(TableNames.RFG);
			tmpAL.Add(TableNames.SCALE);
			tmpAL.Add(TableNames.SELL);
			tmpAL.Add(TableNames.SUBMODS);
			tmpAL.Add(TableNames.UNITS);
			tmpAL.Add(TableNames.UTILBUY);
			tmpAL.Add(TableNames.UTILSEL);
			tmpAL.Add(TableNames.WSPECS);
			tmpAL.Add(TableNames.ROWS);
			tmpAL.Add(TableNames.SUPPLY);
			tmpAL.Add(TableNames.DEMAND);

			foreach (string t in tmpAL)
			{
				if (HaveTable(t))
				{
					PimsTable newT = GetTable(t);
					newT.AddDefaultColumns();
				}
			}
		}

		// Build spreadsheet parsing error msgs.
		public void bldSpreadsheetErrorMsg(int nError, string tableName, string rowName, string colName)
		{
			PimsMessage msg = null;

			// Maps a spreadsheet parser error code to a message id. Codes 9 and 23 share one
			// message, as do 10 and 100, and any unlisted code falls back to IDS_E405, the same as
			// code 20.
			if (nError == 1)
			{
				msg = new PimsMessage("IDS_E375", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 2)
			{
				msg = new PimsMessage("IDS_E470", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 3)
			{
				msg = new PimsMessage("IDS_E445", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 4)
			{
				msg = new PimsMessage("IDS_E420", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 5)
			{
				// Code 5 fixes the column label to "TEXT" and reports only the row.
				msg = new PimsMessage("IDS_E455", new string[] { tableName }, rowName, "TEXT", new string[] { tableName, rowName });
			}
			else if (nError == 6)
			{
				msg = new PimsMessage("IDS_E425", new string[] { tableName }, rowName, colName, new string[] { tableName, rowName, colName });
			}
			else if (nError == 7)
			{
				msg = new PimsMessage("IDS_E460", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 8)
			{
				msg = new PimsMessage("IDS_E450", new string[] { tableName }, rowName, "", new string[] { tableName, rowName });
			}
			else if (nError == 9 || nError == 23)
			{
				msg = new PimsMessage("IDS_E360", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 10 || nError == 100)
			{
				msg = new PimsMessage("IDS_E475", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 11)
			{
				msg = new PimsMessage("IDS_E426", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 15)
			{
				msg = new PimsMessage("IDS_E380", new string[] { tableName }, "", colName, new string[] { tableName, colName });
			}
			else if (nError == 16)
			{
				msg = new PimsMessage("IDS_E385", new string[] { tableName }, rowName, "", new string[] { tableName, rowName });
			}
			else if (nError == 18)
			{
				msg = new PimsMessage("IDS_E378", new string[] { tableName }, rowName, colName, new string[] { tableName, rowName, colName });
			}
			else if (nError == 20)
			{
				msg = new PimsMessage("IDS_E405", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 21)
			{
				msg = new PimsMessage("IDS_E465", new string[] { tableName }, rowName, "", new string[] { tableName, rowName });
			}
			else if (nError == 22)
			{
				// Code 22 puts an empty string first in the message arguments, ahead of the table
				// and column.
				msg = new PimsMessage("IDS_E370", new string[] { tableName }, "", colName, new string[] { "", tableName, colName });
			}
			else if (nError == 26)
			{
				msg = new PimsMessage("IDS_E365", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 27)
			{
				msg = new PimsMessage("IDS_E462", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 28)
			{
				msg = new PimsMessage("IDS_E472", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 29)
			{
				msg = new PimsMessage("IDS_E471", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else if (nError == 30)
			{
				msg = new PimsMessage("IDS_E473", new string[] { tableName }, "", "", new string[] { tableName });
			}
			else
			{
				msg = new PimsMessage("IDS_E405", new string[] { tableName }, "", "", new string[] { tableName });
			}

			// Every call adds exactly one message.
			PimsSession.Singleton.PimsMessages.Add(msg);
		}

		// Build spreadsheet parsing warning msgs.
		public void bldSpreadsheetWarnMsg(int nWarn, string tableName, string rowName, string colName,
										  string sheetName, int rowColNum)
		{
			PimsMessage msg = null;

			// Only codes 1 and 2 are known; any other code adds no message. Code 1 reports the row
			// name and code 2 the column name, each with the sheet name and row or column number.
			if (nWarn == 1)
			{
				msg = new PimsMessage("IDS_W401", new string[] { tableName }, rowName, colName, new string[] { tableName, rowName, sheetName, rowColNum.ToString() });
			}
			else if (nWarn == 2)
			{
				msg = new PimsMessage("IDS_W402", new string[] { tableName }, rowName, colName, new string[] { tableName, colName, sheetName, rowColNum.ToString() });
			}

			if (msg != null)
			{
				PimsSession.Singleton.PimsMessages.Add(msg);
			}
		}

		public bool CheckValidTable(string tableName, int pimsTableTypeInt)
		{
			// A type of -1 skips every check, including the ban on the four special tables just
			// below.
			if (pimsTableTypeInt == -1)
			{
				return true;
			}

			PimsModelTableType pimsTableType = (PimsModelTableType)pimsTableTypeInt;

			// These four tables are rejected for any known table type.
			if (tableName == TableNames.USER || tableName == TableNames.GOBOUNDS || tableName == TableNames.PARAOBJ || tableName == TableNames.DISPLAY)
			{
				return false;
			}

			// Checks run in order and the first failing one returns false. Example: a PPIMS-type
			// table in a non-periodic model fails here, whatever its name.
			if (pimsTableType == PimsModelTableType.PPIMS ||
				pimsTableType == PimsModelTableType.SX)
			{
				if (!IsPeriodic)
				{
					return false;
				}
			}

			if (pimsTableType == PimsModelTableType.MPIMS)
			{
				if (!IsGlobal)
				{
					return false;
				}
			}

			// DINV and GBLNPER are valid only in XPIMS models, and the next list only in PPIMS
			// models.
			if (tableName == TableNames.DINV || tableName == TableNames.GBLNPER)
			{
				if (ModelType != PimsModelType.XPIMS)
				{
					return false;
				}
			}

			if (tableName == TableNames.PINV || tableName == TableNames.PBLNMIX || tableName == TableNames.PBLNSPEC ||
				tableName == TableNames.PSPAN || tableName == TableNames.PBLNPER || tableName == TableNames.CRDMIX ||
				tableName == TableNames.RECEIVE || tableName == TableNames.SHIP || tableName == TableNames.CRDTANKS ||
				tableName == TableNames.CRDALLOC)
			{
				if (ModelType != PimsModelType.PPIMS)
				{
					return false;
				}
			}

			if (pimsTableType == PimsModelTableType.SX && Settings.PimsSXOn == 0)
			{
				return false;
			}

			if (pimsTableType == PimsModelTableType.ShorcutDistillation && !Settings.SCD_Enabled)
			{
				return false;
			}

			// In a global model, blending tables other than BLNSPEC, WSPECS, GBLNMIX and GBLNSPEC
			// are rejected.
			if (pimsTableType == PimsModelTableType.Blending && tableName != TableNames.BLNSPEC && tableName != TableNames.WSPECS && tableName != TableNames.GBLNMIX &&
				tableName != TableNames.GBLNSPEC && IsGlobal)
			{
				return false;
			}

			if (pimsTableType == PimsModelTableType.Distillation ||
				pimsTableType == PimsModelTableType.Recursion ||
				pimsTableType == PimsModelTableType.SupplyDemand ||
				pimsTableType == PimsModelTableType.Assay)
			{
				if (IsGlobal)
				{
					return false;
				}
			}

			// In a global model, submodel-type tables other than CAPS and PROCLIM are rejected.
			if (pimsTableType == PimsModelTableType.Submodel || pimsTableType == PimsModelTableType.SXXX)
			{
				if (tableName != TableNames.CAPS && tableName != TableNames.PROCLIM && IsGlobal)
				{
					return false;
				}
			}

			if (tableName == TableNames.INDEX || tableName == TableNames.PCALC || tableName == TableNames.PCALCB || tableName == TableNames.RWGRPBLN ||
				tableName == TableNames.RWGRPSTR || tableName == TableNames.RWGRPUNT || tableName == TableNames.SERVERS)
			{
				if (IsGlobal)
				{
					return false;
				}
			}

			// A table that passes every check is valid.
			return true;
		}

        /// <summary>
        /// Runs the four ABML steps in this fixed order; the PGUESS check comes before the PGUESS
        /// fill.
        /// </summary>
        public void BuildABML()
        {
            ABMLGetETOHProp();
            ABMLCheckPguess();
            ABMLFillIndexInArray();
            ABMLFillPguess();
        }
		#endregion

	}
}
