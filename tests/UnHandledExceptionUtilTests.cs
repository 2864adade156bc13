using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class UnHandledExceptionUtilTests
    {
        [Fact]
        public void UnHandledUIException_ReceivesAnExceptionRaisedOnTheMessageLoopThread()
        {
            Exception received = null;
            ThreadExceptionEventHandler listener = (sender, e) => received = e.Exception;
            UnHandledExceptionUtil.UnHandledUIException += listener;
            try
            {
                var thrown = new InvalidOperationException("from the UI thread");
                Application.OnThreadException(thrown);
                Assert.Same(thrown, received);
            }
            finally
            {
                UnHandledExceptionUtil.UnHandledUIException -= listener;
            }
        }
    }
}
