using System;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Tools
{
    /// <summary>
    /// Runs <see cref="BrokerStreamUtil"/>: merges broker definition files into one sorted XML file.
    /// BrokerStreamUtil stays in the library, where the Broker uses it.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            BrokerStreamUtil.Main(args);
        }
    }
}
