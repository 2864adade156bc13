/*
 * Checks how a PropertyBundle is filled and looked up. GetBundle, given an assembly-qualified type
 * name, yields an instance whose contents come from InitializeContents, with entries from the Wall
 * node named by the type's FullName replacing those values. A key the bundle lacks is then asked
 * of its Parent. Unknown keys and unknown bundle names give null.
 */
using Xunit;
using Zentevik.EvvaVex.Private.Base.Utilities.BootStrapping;
using Zentevik.EvvaVex.Private.Base.Utilities.Collections;

namespace Zentevik.EvvaVex.Private.Base.Utilities.Tests
{
    public class PropertyBundleTests
    {
        public sealed class ColourBundle : PropertyBundle
        {
            public override void InitializeContents()
            {
                this["red"] = "#f00";
                this["green"] = "#0f0";
            }
        }

        [Fact]
        public void PropertyBundle_GetBundleFillsItLetsTheWallOverrideAndAsksTheParent()
        {
            // Put before the bundle is fetched, this entry replaces the "#0f0" that
            // InitializeContents writes.
            Wall.RootGetCreateWall(typeof(ColourBundle).FullName).Put("green", "lime");
            PropertyBundle bundle = PropertyBundle.GetBundle(typeof(ColourBundle).AssemblyQualifiedName);
            // A second GetBundle call yields a separate instance, or the "blue" set on parent
            // would sit in bundle itself and ContainsKey("blue") would be true.
            PropertyBundle parent = PropertyBundle.GetBundle(typeof(ColourBundle).AssemblyQualifiedName);
            parent["blue"] = "#00f";
            bundle.Parent = parent;

            Assert.Equal("#f00", bundle["red"]);
            Assert.Equal("lime", bundle["green"]);
            Assert.Equal("#00f", bundle["blue"]);
            // Keys reached through Parent are not counted by ContainsKey, which looks only at the
            // bundle's own entries.
            Assert.False(bundle.ContainsKey("blue"));
            Assert.Null(bundle["yellow"]);
            Assert.Null(PropertyBundle.GetBundleOrNull("No.Such.Bundle"));
        }
    }
}
