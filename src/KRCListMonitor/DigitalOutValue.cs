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
    /// Indikator des Wertes der digitalen Ausgänge
    /// </summary>
    public class DigitalOutValue : IKLMColumnData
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
		// Robot-Variable: $OUT
		private VariableInfo infoOut;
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

		public bool IsEditable
		{ get { return true; }}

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
        public DigitalOutValue()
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
		{ // Test ob Output write protected
			string nr=(gridRow+lowerBound-1).ToString();
			if(Helper.Instance().IsWriteProtected(nr))
			{ AddMessage("OutputWriteProtected",nr);
				return false;
			}
			try
			{ string variableName="$OUT["+nr+"]";
				robot.KRLVariables[variableName].RawValue=val.ToString();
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
			{ infoOut=RobotImpl.Instance.KRLVariables["$OUT[]"];
				infoOut.Changed+=new EventHandler(OnChanged);
				dataRefreshStarted=true;
			}
		}

		/// <summary>
		/// Data Updates stoppen
		/// </summary>
		public void StopDataRefresh()
		{ if(dataRefreshStarted)
			{ if(infoOut!=null)
				{ infoOut.Changed-=new EventHandler(OnChanged);
					infoOut=null;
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
			// Bit-MUster einfach auf DataGridView-Values umkopieren
			for(int i=lowerBound;i<=upperBound;i++)
				values[i-lowerBound]=valBits[i-1];
			// und Event auslösen
			KLMDataChangedEventArgs ev=new KLMDataChangedEventArgs(col,values);
			if(KLMDataChanged!=null) KLMDataChanged(this,ev);
		}
        #endregion
    }
}
