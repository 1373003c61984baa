// Stand-in für die Bibliothek der Bedienoberfläche der Robotersteuerung (BelneVel.KRCModel, BelneVel.PlugIn):
// Meldungen und Logbuch schreiben je eine Zeile auf die Standardausgabe, Benutzerdaten liegen als XML-Datei im Arbeitsverzeichnis.
using System;
using System.IO;
using System.Xml.Serialization;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;

namespace BelneVel.KRCModel
{
	public interface IKRCModel
	{ MessageHandler Messages { get; }
		LogBookHandler LogBook { get; }
	}

	/// <summary>
	/// KRC-Model, vom Host erzeugt
	/// </summary>
	public class KRCModelImpl : IKRCModel
	{ private readonly MessageHandler messages=new MessageHandler();
		private readonly LogBookHandler logBook=new LogBookHandler();

		public MessageHandler Messages
		{ get { return messages; }}

		public LogBookHandler LogBook
		{ get { return logBook; }}
	}

	public class KRCException : Exception
	{ private readonly MessageData messageData;

		public KRCException(MessageData messageData) : base(messageData.ToString())
		{ this.messageData=messageData;
		}

		public MessageData MessageData
		{ get { return messageData; }}
	}
}

namespace BelneVel.KRCModel.Messages
{
	public class MessageData
	{ public enum MessageTypes { Information }
		private readonly string line;

		internal MessageData(MessageTypes type, string module, int number, string source, string key, string[] parameters)
		{ line=type+" "+module+" "+number+" "+key+" "+string.Join(" ",parameters);
		}

		public override string ToString()
		{ return line;
		}
	}

	public class MessageHandler
	{ public MessageData CreateMessage(MessageData.MessageTypes type, string module, int number, string source, string key, params string[] parameters)
		{ return new MessageData(type,module,number,source,key,parameters);
		}

		// Meldung anzeigen
		public void Add(MessageData message)
		{ Console.WriteLine(message);
		}
	}
}

namespace BelneVel.KRCModel.LogBook
{
	public class LogData
	{ public enum LogClasses { Failure }
		public enum LogTypes { UpdateVariable }
		private readonly string line;

		internal LogData(string line)
		{ this.line=line;
		}

		public override string ToString()
		{ return line;
		}
	}

	public class LogBookHandler
	{ public LogData CreateLog(LogData.LogClasses logClass, LogData.LogTypes logType, string module, int number, string source, string key, params string[] parameters)
		{ return new LogData(logClass+" "+logType+" "+module+" "+number+" "+key+" "+string.Join(" ",parameters));
		}

		// Eintrag ins Logbuch
		public void Add(LogData log)
		{ Console.WriteLine(log);
		}
	}
}

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Benutzerdaten als XML in der Datei NAME.xml (Name des Besitzers) im Arbeitsverzeichnis
	/// </summary>
	public class UserConfigSerializer
	{ private static string FileName(object owner)
		{ return owner.GetType().GetProperty("Name").GetValue(owner,null)+".xml";
		}

		public void Serialize(object owner, object data)
		{ using(Stream stream=File.Create(FileName(owner)))
				new XmlSerializer(data.GetType()).Serialize(stream,data);
		}

		public object Deserialize(object owner, Type type)
		{ using(Stream stream=File.OpenRead(FileName(owner)))
				return new XmlSerializer(type).Deserialize(stream);
		}
	}
}
