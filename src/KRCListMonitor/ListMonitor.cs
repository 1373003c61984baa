using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;

namespace BelneVel.KRCListMonitor
{
	/// <summary>
	/// Listen-Monitor: die digitalen Ein- und Ausgänge in einem DataGridView
	/// </summary>
	public class ListMonitor : Form
	{
		#region Felder

		// Interface zum Robot
		private IRobot robot;
		// Grenzen der digitalen Ein- und Ausgänge
		private int lowerBound, upperBound;
		// Columns aus der Konfiguration; Grid-Column 0 zeigt die Nummer
		private List<IKLMColumnData> columns=new List<IKLMColumnData>();
		private DataGridView grid;

		#endregion
		#region Konstruktor

		/// <summary>
		/// Columns aus der Konfiguration erzeugen und an das DataGridView binden
		/// </summary>
		public ListMonitor(IRobot robot, IKRCModel krcModel, XmlNode config)
		{ this.robot=robot;
			// Both bounds are required; a missing attribute or a non-number throws and no monitor
			// is built.
			lowerBound=int.Parse(config.Attributes["LowerBound"].Value);
			upperBound=int.Parse(config.Attributes["UpperBound"].Value);
			Text="KRCListMonitor";
			grid=new DataGridView();
			grid.Dock=DockStyle.Fill;
			// Cells are read only through CellValueNeeded, and entries are handed over only
			// through CellValuePushed.
			grid.VirtualMode=true;
			grid.AllowUserToAddRows=false;
			grid.AutoSizeColumnsMode=DataGridViewAutoSizeColumnsMode.Fill;
			grid.Columns.Add("Nr","Nr.");
			grid.Columns[0].ReadOnly=true;
			foreach(XmlNode node in config.SelectNodes("Column"))
			{ IKLMColumnData column=(IKLMColumnData)Activator.CreateInstance(Type.GetType(node.Attributes["Class"].Value,true));
				// Column 0 is Nr., so the first configured column gets index 1, and grid column i
				// maps to columns[i-1].
				column.Col=grid.Columns.Add(node.Attributes["Class"].Value,node.Attributes["Header"].Value);
				column.LowerBound=lowerBound;
				column.UpperBound=upperBound;
				column.Robot=robot;
				column.KrcModel=krcModel;
				column.Node=node;
				column.KLMDataChanged+=new KLMDataChangedEventHandler(OnKLMDataChanged);
				columns.Add(column);
			}
			// Bounds are inclusive: 1 to 16 gives 16 rows.
			grid.RowCount=upperBound-lowerBound+1;
			grid.CellValueNeeded+=new DataGridViewCellValueEventHandler(OnCellValueNeeded);
			grid.CellValuePushed+=new DataGridViewCellValueEventHandler(OnCellValuePushed);
			grid.CellBeginEdit+=new DataGridViewCellCancelEventHandler(OnCellBeginEdit);
			Controls.Add(grid);
		}

		#endregion
		#region Methoden

		/// <summary>
		/// Data Updates starten, sobald der Monitor gezeigt wird
		/// </summary>
		protected override void OnShown(EventArgs e)
		{ foreach(IKLMColumnData column in columns) column.StartDataRefresh();
			base.OnShown(e);
		}

		/// <summary>
		/// Data Updates stoppen, wenn der Monitor geschlossen wird
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{ foreach(IKLMColumnData column in columns) column.StopDataRefresh();
			base.OnFormClosed(e);
		}

		private void OnKLMDataChanged(object sender, KLMDataChangedEventArgs e)
		{ grid.InvalidateColumn(e.Col);
		}

		/// <summary>
		/// Column 0 shows the I/O number, the others their row counted from 1: with LowerBound 3,
		/// row 0 shows 3 and asks GetValue(1).
		/// </summary>
		private void OnCellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{ if(e.ColumnIndex==0) e.Value=lowerBound+e.RowIndex;
			else e.Value=columns[e.ColumnIndex-1].GetValue(e.RowIndex+1);
		}

		/// <summary>
		/// Eingabe des Bedieners an die Column, danach zeigt die Zelle wieder deren Wert
		/// </summary>
		private void OnCellValuePushed(object sender, DataGridViewCellValueEventArgs e)
		{ columns[e.ColumnIndex-1].SetValue(e.RowIndex+1,e.Value);
			// Redrawing asks GetValue again, so an entry the column did not take shows the old
			// value.
			grid.InvalidateCell(e.ColumnIndex,e.RowIndex);
		}

		/// <summary>
		/// Editieren nur, wo die Column es erlaubt; in der Automatik ($MODE_OP #AUT oder #EX) nur mit IsEditableInAutomaticMode
		/// </summary>
		private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{ IKLMColumnData column=columns[e.ColumnIndex-1];
			string mode=robot.KRLVariables["$MODE_OP"].RawValue.ToString().ToUpper();
			bool automatic=(mode=="#AUT" || mode=="#EX");
			e.Cancel=!column.IsEditable || (automatic && !column.IsEditableInAutomaticMode);
		}

		#endregion
	}
}
