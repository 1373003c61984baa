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
    /// Indikator des Wertes der digitalen Eingänge
    /// </summary>
    public class DigitalInValue : IKLMColumnData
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
		// Robot-Variable: $IN
		private VariableInfo infoIn;
		// Werte für das DataGridView
		private object[] values;

		#endregion
        #region Eigenschaften

		public int Col
		{ set { this.col = value; }
        }

		public int LowerBound
		{ get { return lowerBound; }
		  set { lowerBound=value; }
        }

		public int UpperBound
		{ get { return upperBound; }
		  set { upperBound=value; }
        }

		// Wenn im Output-Lib $IOSIM_OPT (TRUE|FALSE) auf TRUE steht, dann wird IsEditable=true zurückgegeben
		public bool IsEditable
		{ get { try
						{ string x=robot.KRLVariables["$IOSIM_OPT"].RawValue.ToString().ToUpper();
							if(x=="TRUE") return true;
							else return false;
						}
						catch
						{ return false;
						}
		}}

		// Das Eingangssignal kann nicht in der Automatik editiert werden.
		public bool IsEditableInAutomaticMode
		{ get { return false; }}

 		public IRobot Robot
		{ set { robot=value; }
		}

		public IKRCModel KrcModel 
		{ set { this.krcModel=value; }
		}

		public XmlNode Node
		{ set { ReadXml(value); }
		}

        #endregion
        #region Events

		public event KLMDataChangedEventHandler KLMDataChanged;
		public event EventHandler               KLMEditableChanged;
        #endregion
        #region Konstruktor

		/// <summary>
		/// Initialisierungen
		/// </summary>
        public DigitalInValue()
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
		/// Meldung anzeigen
		/// </summary>
		/// <param name="mesg"></param>
		private void AddMessage(string key, params string[] parameter)
		{ MessageData md=krcModel.Messages.CreateMessage(MessageData.MessageTypes.Information,
				"KLM",
				200,
				"KRCListMonitor",
				key,
				parameter);
			krcModel.Messages.Add(md);
		}

		/// <summary>
		/// Log anzeigen
		/// </summary>
		/// <param name="log"></param>
		private void AddLog(string key, params string[] parameter)
		{ LogData ld=krcModel.LogBook.CreateLog(LogData.LogClasses.Failure,
				LogData.LogTypes.UpdateVariable,
				"KLM",
				201,
				"KRCListMonitor",
				key,
				parameter);
			krcModel.LogBook.Add(ld);
		}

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
		{ // Wenn in $IOSIM_OPT FALSE steht, dann wird gar nichts geschrieben.
			// Lese $IOSIM_OPT (TRUE|FALSE)
			try
			{ string x=robot.KRLVariables["$IOSIM_OPT"].RawValue.ToString().ToUpper();
				if(x=="FALSE") return false;
			}
			catch
			{	return false;
			}
			// Ist in $IOSIM_OPT TRUE gesetzt, so wird $INSIM_TBL[] auf #SIM_TRUE oder #SIM_FALSE gesetzt.
			try
			{ string variableName="$INSIM_TBL["+(gridRow+lowerBound-1)+"]";
				if(val.ToString().ToUpper()=="TRUE")
					robot.KRLVariables[variableName].RawValue="#SIM_TRUE";
				else
					robot.KRLVariables[variableName].RawValue="#SIM_FALSE";

				AddLog("LogValueChanged",variableName,val.ToString());

			}
			catch(KRCException ex)
			{ krcModel.Messages.Add(ex.MessageData);
				return false;
			}
			catch
			{ return false;
			}
			return true;
		}
        
		/// <summary>
		/// Data Updates starten
		/// </summary>
		public void StartDataRefresh()
		{ if(values==null) values=new object[upperBound-lowerBound+1];
			if(!dataRefreshStarted)
			{ infoIn=RobotImpl.Instance.KRLVariables["$IN[]"];
				infoIn.Changed+=new EventHandler(OnChanged);
				dataRefreshStarted=true;
			}
		}

		/// <summary>
		/// Data Updates stoppen
		/// </summary>
		public void StopDataRefresh()
		{ if(dataRefreshStarted)
			{ if(infoIn!=null)
				{ infoIn.Changed-=new EventHandler(OnChanged);
					infoIn=null;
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
			System.Collections.BitArray valBits=(System.Collections.BitArray)val.Value;
			// Bit-Muster einfach auf DataGridView-Values umkopieren
			for(int i=lowerBound;i<=upperBound;i++)
			{
				values[i-lowerBound]=valBits[i-1]; 
			}
			// und Event auslösen
			KLMDataChangedEventArgs ev=new KLMDataChangedEventArgs(col,values);
			if(KLMDataChanged!=null) KLMDataChanged(this,ev);
		}
        #endregion
	}
}
