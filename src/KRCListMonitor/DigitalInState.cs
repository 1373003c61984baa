using System;
using System.Xml;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Variables;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using BelneVel.KRLDom;

namespace BelneVel.KRCListMonitor
{
    /// <summary>
    /// Indikator des Zustands der digitalen Eingänge
    /// </summary>
    public class DigitalInState : IKLMColumnData
    {
        #region Felder

		// Laufende Nummer dieser Column (basiert auf 1)
		private int col;
		// Grenzen der digitalen Ein- und Ausgänge
		private int lowerBound, upperBound;
		// Interface zum Robot
		private IRobot robot;
		// Interface zum KRC-Model
		private IKRCModel krcModel;
		// Observer aktiv ?
		private bool dataRefreshStarted;
		// Robot-Variable: $IOSIM_IN
		private VariableInfo infoIoSimIn;
		// Werte für das DataGridView
		private object[] values;

        #endregion
        #region Eigenschaften

		public int Col
		{ set { this.col = value; }}

		public int LowerBound
		{ get { return lowerBound; }
		  set { lowerBound=value; }
        }

		public int UpperBound
		{ get { return upperBound; }
		  set { upperBound=value; }
        }

		public bool IsEditable
		{ get { return false; }}

		public bool IsEditableInAutomaticMode
		{ get { return false; }}

 		public IRobot Robot
		{ set { robot=value; }
		}

		public IKRCModel KrcModel 
		{ set { this.krcModel=value; }}

		public XmlNode Node
		{ set { ReadXml(value); }}

        #endregion
        #region Events

		public event KLMDataChangedEventHandler KLMDataChanged;
		public event EventHandler               KLMEditableChanged;
        #endregion
        #region Konstruktor

		/// <summary>
		/// Initialisierungen
		/// </summary>
        public DigitalInState()
        {
			dataRefreshStarted=false;
		}

		/// <summary>
		/// Properties setzen
		/// </summary>
		/// <param name="node"></param>
		private void ReadXml(XmlNode node)
		{

		}
        #endregion
        #region Methoden

		/// <summary>
		/// Wert vom Robot lesen
		/// </summary>
		/// <returns></returns>
		public object GetValue(int gridRow)
		{ if(values==null) return "";
			return values[gridRow-1];
		}

		/// <summary>
		/// Wert an Robot senden
		/// </summary>
		/// <param name="gridRow"></param>
		/// <param name="val"></param>
		/// <returns></returns>
		public bool SetValue(int gridRow, object val)
		{ // Da kann man nicht schreiben
			return false;
        }

		/// <summary>
		/// Data Updates starten
		/// </summary>
		public void StartDataRefresh()
		{ if(values==null) values=new object[upperBound-lowerBound+1];
			if(!dataRefreshStarted)
			{ infoIoSimIn=RobotImpl.Instance.KRLVariables["$IOSIM_IN[]"];
				infoIoSimIn.Changed+=new EventHandler(OnChanged);
				dataRefreshStarted=true;
			}
		}

		/// <summary>
		/// Data Updates stoppen
		/// </summary>
		public void StopDataRefresh()
		{ if(dataRefreshStarted)
			{ if(infoIoSimIn!=null)
				{ infoIoSimIn.Changed-=new EventHandler(OnChanged);
					infoIoSimIn=null;
					dataRefreshStarted=false;
				}
			}
		}

		/// <summary>
		/// Data Updates
		/// </summary>
		private void OnChanged(object sender, EventArgs ea)
		{ VariableInfo vi=(VariableInfo)sender;
			ADSValue val=vi.ADSValue;
			string valString=val.ToADSString();
			// Ende und Anfang " entfernen
			string valStringCut=valString.Trim(new Char[]{'"'});
			// Binary SIM-Value mit Datenkonvertierung auf DataGridView-Values
			for(int i=lowerBound;i<=upperBound;i++)
			{ if(valStringCut[i-1]=='0' || valStringCut[i-1]=='1')
					values[i-lowerBound]="";
				else if(valStringCut[i-1]=='2' || valStringCut[i-1]=='3') //Simulation oder Simulationsübernahme
					values[i-lowerBound]="SIM";
                else if (valStringCut[i - 1] == '4' || valStringCut[i - 1] == '5') //System oder Systemübernahme
					values[i-lowerBound]="SYS";
			}
			// und Event auslösen
			KLMDataChangedEventArgs ev=new KLMDataChangedEventArgs(col,values);
			if(KLMDataChanged!=null) KLMDataChanged(this,ev);
		}
        #endregion
	}
}
