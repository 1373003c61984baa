// Beispiel-Host: übernimmt den Teil der Bedienoberfläche, der das Plug-in startet (Stand-in, nicht Teil des Plug-ins).
// Aufruf: Host.exe [Variablendatei]; ohne Angabe die Sample.txt neben dem Programm.
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using BelneVel.KRCListMonitor;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Robot;

static class Program
{ [STAThread]
	static void Main(string[] args)
	{ string dir=AppDomain.CurrentDomain.BaseDirectory;
		RobotImpl.Instance.Load(args.Length>0 ? args[0] : Path.Combine(dir,"Sample.txt"));
		XmlDocument config=new XmlDocument();
		config.Load(Path.Combine(dir,"KRCListMonitor.xml"));
		Application.Run(new ListMonitor(RobotImpl.Instance,new KRCModelImpl(),config.DocumentElement));
	}
}
