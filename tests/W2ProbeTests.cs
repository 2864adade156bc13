using System;
using System.Linq;
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;
namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class W2ProbeTests
    {
        [Fact] public void D() { uint[] keys = Enumerable.Range(0, 40).Select(i => (uint)((i * 37) % 101)).ToArray(); }
        [Fact] public void E() { uint[] keys = {1,2,3}; var m = new UIntKeyHashtable(); m[3u] = "x"; Assert.Throws<ArgumentException>(() => m.Add(keys[2], "y")); }
        [Fact] public void F() { uint[] keys = {1,2,3}; Assert.Equal(keys.Where(k => k != keys[1]).Concat(new[] { 1000u }).OrderBy(k => k), new uint[]{1,3,1000}); }
    }
}
