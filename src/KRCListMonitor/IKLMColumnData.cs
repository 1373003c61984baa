using System;
using System.Xml;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;

namespace BelneVel.KRCListMonitor
{
	/// <summary>
	/// Schnittstelle einer Column des Listen-Monitors
	/// </summary>
	public interface IKLMColumnData
	{
		#region Eigenschaften

		// Laufende Nummer dieser Column (basiert auf 1)
		int Col { set; }
		// Grenzen der digitalen Ein- und Ausgänge
		int LowerBound { get; set; }
		int UpperBound { get; set; }
		// Darf der Bediener einen Wert eingeben ?
		bool IsEditable { get; }
		/// <summary>
		/// Checked only when IsEditable holds and $MODE_OP is #AUT or #EX.
		/// </summary>
		bool IsEditableInAutomaticMode { get; }
		IRobot Robot { set; }
		IKRCModel KrcModel { set; }
		// XML-Element dieser Column aus der Konfiguration
		XmlNode Node { set; }

		#endregion
		#region Events

		/// <summary>
		/// ListMonitor invalidates the grid column given as Col in the arguments.
		/// </summary>
		event KLMDataChangedEventHandler KLMDataChanged;

		#endregion
		#region Methoden

		/// <summary>
		/// gridRow starts at 1: ListMonitor passes the grid row index plus one, so 1 is the row for
		/// LowerBound.
		/// </summary>
		object GetValue(int gridRow);
		bool SetValue(int gridRow, object val);
		void StartDataRefresh();
		void StopDataRefresh();

		#endregion
	}

	public delegate void KLMDataChangedEventHandler(object sender, KLMDataChangedEventArgs e);

	/// <summary>
	/// Neue Werte einer Column für das DataGridView
	/// </summary>
	public class KLMDataChangedEventArgs : EventArgs
	{
		#region Felder

		private int col;
		private object[] values;

		#endregion
		#region Eigenschaften

		public int Col
		{ get { return col; }}

		public object[] Values
		{ get { return values; }}

		#endregion
		#region Konstruktor

		public KLMDataChangedEventArgs(int col, object[] values)
		{ this.col=col;
			this.values=values;
		}

		#endregion
	}
}
