// Stand-in für die Bibliothek der Bedienoberfläche der Robotersteuerung (BelneVel.KRCModel.Robot, BelneVel.KRLDom):
// eine Variablentabelle, aus einer Textdatei gefüllt. Sie spielt nicht die Steuerung: nichts läuft von selbst.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Robot.Variables;
using BelneVel.KRLDom;

namespace BelneVel.KRCModel.Robot
{
	public interface IRobot
	{ KRLVariables KRLVariables { get; }
	}

	/// <summary>
	/// Der eine Robot
	/// </summary>
	public class RobotImpl : IRobot
	{ private static readonly RobotImpl instance=new RobotImpl();
		private readonly KRLVariables variables=new KRLVariables();

		public static RobotImpl Instance
		{ get { return instance; }}

		public KRLVariables KRLVariables
		{ get { return variables; }}

		/// <summary>
		/// Variablentabelle füllen: eine Zeile NAME=WERT im Text von KRL
		/// </summary>
		public void Load(string file)
		{ foreach(string line in File.ReadAllLines(file))
			{ int eq=line.IndexOf('=');
				if(eq>0) variables.Set(line.Substring(0,eq).Trim(),line.Substring(eq+1).Trim());
			}
		}
	}
}

namespace BelneVel.KRCModel.Robot.Variables
{
	/// <summary>
	/// Variablentabelle des Robot
	/// </summary>
	public class KRLVariables
	{ private readonly Dictionary<string,VariableInfo> table=new Dictionary<string,VariableInfo>(StringComparer.OrdinalIgnoreCase);

		public VariableInfo this[string name]
		{ get { VariableInfo vi=Find(name);
				if(vi==null) throw Error("VariableUnknown",name);
				return vi;
			}
		}

		// Variable oder Element eines BOOL-Arrays (z.B. $OUT[5]), sonst null
		private VariableInfo Find(string name)
		{ VariableInfo vi;
			if(table.TryGetValue(name,out vi)) return vi;
			int open=name.IndexOf('['), index;
			if(open>0 && name.EndsWith("]") && int.TryParse(name.Substring(open+1,name.Length-open-2),out index)
				&& table.TryGetValue(name.Substring(0,open)+"[]",out vi) && vi.IsBoolArray
				&& index>=1 && index<=vi.RawValue.Length)
				return table[name]=new VariableInfo(name,vi,index);
			return null;
		}

		internal void Set(string name, string text)
		{ VariableInfo vi=Find(name);
			if(vi==null) table[name]=new VariableInfo(name,text);
			else vi.RawValue=text;
		}

		internal static KRCException Error(string key, params string[] parameters)
		{ return new KRCException(new MessageData(MessageData.MessageTypes.Information,"KRC",1,"KRLVariables",key,parameters));
		}
	}

	/// <summary>
	/// Eine Variable; das Element eines BOOL-Arrays liest und schreibt sein Bit im Array
	/// </summary>
	public class VariableInfo
	{ private readonly string name;
		private string text;
		private readonly VariableInfo array;
		private readonly int index;
		private EventHandler changed;

		internal VariableInfo(string name, string text)
		{ this.name=name;
			this.text=text;
		}

		internal VariableInfo(string name, VariableInfo array, int index)
		{ this.name=name;
			this.array=array;
			this.index=index;
		}

		// BOOL-Array: seine Bits ohne Anführungszeichen, E/A 1 zuerst
		internal bool IsBoolArray
		{ get { return array==null && name.EndsWith("[]") && !text.StartsWith("\""); }}

		public string RawValue
		{ get { if(array==null) return text;
				return array.text[index-1]=='1' ? "TRUE" : "FALSE";
			}
			set { if(array==null)
				{ if(text==value) return;
					text=value;
					if(changed!=null) changed(this,EventArgs.Empty);
					return;
				}
				string val=value.ToUpper();
				if(val!="TRUE" && val!="FALSE") throw KRLVariables.Error("ValueInvalid",name,value);
				char[] bits=array.text.ToCharArray();
				bits[index-1]= val=="TRUE" ? '1' : '0';
				array.RawValue=new string(bits);
			}
		}

		public ADSValue ADSValue
		{ get { return new ADSValue(RawValue,IsBoolArray); }}

		// Ein neuer Abonnent bekommt sofort den aktuellen Wert, wie beim ersten zyklischen Lesen
		public event EventHandler Changed
		{ add { changed+=value;
				value(this,EventArgs.Empty);
			}
			remove { changed-=value; }
		}
	}
}

namespace BelneVel.KRLDom
{
	/// <summary>
	/// Wert einer Variablen, wie die Steuerung ihn sendet
	/// </summary>
	public class ADSValue
	{ private readonly string text;
		private readonly bool boolArray;

		internal ADSValue(string text, bool boolArray)
		{ this.text=text;
			this.boolArray=boolArray;
		}

		// BOOL-Array: BitArray, Bit i-1 ist E/A i; sonst der Text
		public object Value
		{ get { if(!boolArray) return text;
				BitArray bits=new BitArray(text.Length);
				for(int i=0;i<text.Length;i++) bits[i]=text[i]=='1';
				return bits;
			}
		}

		public string ToADSString()
		{ return text;
		}
	}
}
