/*
 * Each test loads a fresh variable table into the shared RobotImpl singleton, builds the monitor
 * from KRCListMonitor.xml, and then reads or enters cells through its DataGridView. Lines appended
 * after Table override its entries, and Table also resets $MODE_OP and $IOSIM_OPT after earlier
 * tests changed them. Stub messages and logbook entries go to the console, which is captured in
 * output; because the singleton and the console are shared by the whole process, parallel test
 * runs are switched off.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace BelneVel.KRCListMonitor.Tests
{
	/// <summary>
	/// Der Listen-Monitor aus der ausgelieferten Konfiguration, mit einer eigenen Variablentabelle.
	/// Grid-Columns: 0 Nr., 1 $IN, 2 SIM $IN, 3 $OUT, 4 SIM $OUT; WriteProtectedOutputs.xml schützt Ausgang 4.
	/// </summary>
	public class ListMonitorTests : IDisposable
	{ private const string Table="$IOSIM_OPT=TRUE\n$MODE_OP=#T1\n$IN[]=0000000000000000\n$OUT[]=0000000000000000\n"
			+"$IOSIM_IN[]=\"0000000000000000\"\n$IOSIM_OUT[]=\"0000000000000000\"\n$INSIM_TBL[3]=#NONE\n$INSIM_TBL[5]=#NONE\n";
		private ListMonitor monitor;
		private DataGridView grid;
		private StringWriter output=new StringWriter();

		private void Show(string variables, string lowerBound="1")
		{ string file=Path.GetTempFileName();
			File.WriteAllText(file,Table+variables);
			RobotImpl.Instance.Load(file);
			File.Delete(file);
			XmlDocument config=new XmlDocument();
			config.Load("KRCListMonitor.xml");
			config.DocumentElement.SetAttribute("LowerBound",lowerBound);
			// The console is redirected before the monitor exists, so every line the monitor
			// writes lands in output.
			Console.SetOut(output);
			monitor=new ListMonitor(RobotImpl.Instance,new KRCModelImpl(),config.DocumentElement);
			monitor.Show();
			// Show only queues the Shown handling; DoEvents runs it, so every column has started
			// its refresh before any cell is read.
			Application.DoEvents();
			grid=(DataGridView)monitor.Controls[0];
		}

		/// <summary>
		/// Closing calls StopDataRefresh on every column, so this monitor no longer follows the
		/// shared table during later tests; a monitor that the test already closed is skipped.
		/// </summary>
		public void Dispose()
		{ if(!monitor.IsDisposed) monitor.Close();
		}

		private static string Variable(string name)
		{ return RobotImpl.Instance.KRLVariables[name].RawValue;
		}

		/// <summary>
		/// In virtual mode, FormattedValue asks OnCellValueNeeded, which passes row+1 to the
		/// column's GetValue.
		/// </summary>
		private string Cell(int col, int row)
		{ return grid[col,row].FormattedValue.ToString();
		}

		private string[] Column(int col, int rows)
		{ return Enumerable.Range(0,rows).Select(row => Cell(col,row)).ToArray();
		}

		// Eingabe des Bedieners; false, wo kein Editieren beginnt
		private bool Enter(int col, int row, string text)
		{ grid.CurrentCell=grid[col,row];
			// BeginEdit returns false when OnCellBeginEdit cancels; EndEdit commits the text
			// through CellValuePushed to the column's SetValue.
			if(!grid.BeginEdit(false)) return false;
			grid.EditingControl.Text=text;
			return grid.EndEdit();
		}

		[Fact]
		public void ShowsNumbersValuesAndStates()
		{ Show("$IN[]=1000000000000001\n$OUT[]=0100000000000000\n$IOSIM_IN[]=\"2000000000000000\"\n$IOSIM_OUT[]=\"0300000000000000\"");
			// 16 rows with LowerBound 1 means that the configured UpperBound is 16 (16-1+1).
			Assert.Equal(16,grid.RowCount);
			Assert.Equal(new[]{"1","True","SIM","False",""},Enumerable.Range(0,5).Select(col => Cell(col,0)));
			Assert.Equal(new[]{"2","False","","True","SIM"},Enumerable.Range(0,5).Select(col => Cell(col,1)));
			Assert.Equal(new[]{"16","True"},Enumerable.Range(0,2).Select(col => Cell(col,15)));
		}

		[Fact]
		public void StateColumnsMapCodesFromTheirBoundsAndMarkWriteProtection()
		{ Show("$IOSIM_IN[]=\"5501234500000000\"\n$IOSIM_OUT[]=\"5501234500000000\"","3");
			// With LowerBound 3, grid row 0 is I/O 3, so the state columns must read from the
			// third character of each string; row 1 is output 4, which is write-protected, hence
			// RO appears only in the $OUT state column.
			Assert.Equal(new[]{"3","4","5","6","7","8"},Column(0,6));
			Assert.Equal(new[]{"","","SIM","SIM","SYS","SYS"},Column(2,6));
			Assert.Equal(new[]{"","RO","SIM","SIM","SYS","SYS"},Column(4,6));
		}

		[Fact]
		public void OutputEnteredSetsOutAndShowsIt()
		{ Show("");
			Assert.True(Enter(3,2,"True"));
			Assert.Equal("TRUE",Variable("$OUT[3]"));
			Assert.Equal("True",Cell(3,2));
			Assert.Contains("LogValueChanged $OUT[3] True",output.ToString());
		}

		[Fact]
		public void OutputRefusedWhenWriteProtectedOrRefusedByController()
		{ Show("");
			Enter(3,3,"True");
			Assert.Equal("FALSE",Variable("$OUT[4]"));
			Assert.Contains("OutputWriteProtected 4",output.ToString());
			// Setting Value pushes straight to SetValue without the begin-edit check; for an
			// element the stub throws a KRCException on anything other than TRUE or FALSE, and the
			// test expects that text in output.
			grid[3,4].Value="maybe";
			Assert.Equal("FALSE",Variable("$OUT[5]"));
			Assert.Contains("$OUT[5] maybe",output.ToString());
			Assert.DoesNotContain("LogValueChanged",output.ToString());
		}

		[Fact]
		public void InputEnteredSimulatesOnlyWithIosimOpt()
		{ Show("");
			Assert.True(Enter(1,2,"True"));
			Assert.Equal("#SIM_TRUE",Variable("$INSIM_TBL[3]"));
			Assert.Contains("LogValueChanged $INSIM_TBL[3] True",output.ToString());
			Enter(1,2,"False");
			Assert.Equal("#SIM_FALSE",Variable("$INSIM_TBL[3]"));
			RobotImpl.Instance.KRLVariables["$IOSIM_OPT"].RawValue="FALSE";
			// The direct write again skips OnCellBeginEdit, so this checks that the column itself
			// refuses to simulate the input once $IOSIM_OPT is FALSE.
			grid[1,4].Value="True";
			Assert.Equal("#NONE",Variable("$INSIM_TBL[5]"));
			Assert.DoesNotContain("$INSIM_TBL[5]",output.ToString());
		}

		[Fact]
		public void NoEditInStateColumnsSimulationOffOrAutomaticMode()
		{ Show("");
			Assert.False(Enter(2,0,"True"));
			Assert.False(Enter(4,0,"True"));
			RobotImpl.Instance.KRLVariables["$IOSIM_OPT"].RawValue="FALSE";
			Assert.False(Enter(1,0,"True"));
			foreach(string mode in new[]{"#AUT","#EX"})
			{ RobotImpl.Instance.KRLVariables["$MODE_OP"].RawValue=mode;
				Assert.False(Enter(3,0,"True"));
			}
			Assert.Equal("FALSE",Variable("$OUT[1]"));
		}

		[Fact]
		public void ClosedMonitorNoLongerFollowsOut()
		{ Show("");
			monitor.Close();
			// Eine Column, die noch abonniert, schriebe in das geschlossene Grid
			Assert.Null(Record.Exception(() => RobotImpl.Instance.KRLVariables["$OUT[1]"].RawValue="TRUE"));
		}
	}
}
