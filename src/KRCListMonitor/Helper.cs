/*
 * Loads output numbers once from user config into one shared instance and answers whether an
 * output number, given as decimal text, is listed. If loading fails, a one-element array is saved
 * instead and every lookup returns false.
 */
using System;
using System.Collections.Generic;
using BelneVel.PlugIn;

namespace BelneVel.KRCListMonitor
{
    public class Helper
    {
        private const string name = "WriteProtectedOutputs";
        /// <summary>
        /// Built during type initialization, so the config is read only once.
        /// </summary>
        private static Helper _instance = new Helper();

        private List<string> WriteProtectedOutputs;
        private int[] outputs;

        private Helper()
        {
            UserConfigSerializer ucs = new UserConfigSerializer();

            try
            {
                outputs = (int[])ucs.Deserialize(this, typeof(int[]));

                WriteProtectedOutputs = new List<string>();
                foreach (int i in outputs)
                {
                    WriteProtectedOutputs.Add(i.ToString());
                }
            }
            catch (Exception)
            {
                outputs = new int[1];
                ucs.Serialize(this, outputs);
            }

        }
        internal static Helper Instance()
        {
            return _instance;
        }
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Compares exact strings, so "12" matches output 12 but "012" does not.
        /// </summary>
        internal bool IsWriteProtected(string nr)
        {
            if (WriteProtectedOutputs == null) return false;
            if (WriteProtectedOutputs.Contains(nr)) return true;
            return false;
        }
    }
}
