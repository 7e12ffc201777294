/*
 * Tests two component-model helpers. FsSingleSelectionWithBitmapEditor paints the bitmap that an
 * ArgumentsAttribute on the property maps to the current value. FsSizeConverter lists Size's
 * properties in a fixed order. The editor finds the attribute through the PropertyDescriptor
 * carried by a context, so the tests use a minimal Context that supplies only that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using lanviTor.Infrastructure;
using Xunit;

namespace Tests.Infrastructure
{
    public class ComponentModelTests
    {
        public class Holder
        {
            public string Shape { get; set; }
        }

        /// <summary>
        /// A bare ITypeDescriptorContext; everything but PropertyDescriptor returns null or does
        /// nothing.
        /// </summary>
        private class Context : ITypeDescriptorContext
        {
            public Context(PropertyDescriptor descriptor) { PropertyDescriptor = descriptor; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void BitmapEditorPaintsTheMappedBitmap()
        {
            var red = new Bitmap(4, 4);
            using (var g = Graphics.FromImage(red)) g.Clear(Color.Red);
            var arguments = new FsSingleSelectionWithBitmapEditor.ArgumentsAttribute(new Dictionary<string, Bitmap> { { "circle", red } });
            // The attribute is attached to a newly created descriptor for Holder.Shape, leaving
            // the type's own descriptor without it.
            var descriptor = TypeDescriptor.CreateProperty(typeof(Holder), "Shape", typeof(string), arguments);
            var editor = new FsSingleSelectionWithBitmapEditor();

            Assert.True(editor.GetPaintValueSupported(new Context(descriptor)));
            // Without the attribute, or with no context at all, the editor reports that it cannot
            // paint.
            Assert.False(editor.GetPaintValueSupported(new Context(TypeDescriptor.GetProperties(typeof(Holder))["Shape"])));
            Assert.False(editor.GetPaintValueSupported(null));

            using (var target = new Bitmap(10, 10))
            using (var g = Graphics.FromImage(target))
            {
                g.Clear(Color.White);
                // "square" has no bitmap in the map, so nothing is drawn and the centre stays
                // white.
                editor.PaintValue(new PaintValueEventArgs(new Context(descriptor), "square", g, new Rectangle(0, 0, 10, 10)));
                Assert.Equal(Color.White.ToArgb(), target.GetPixel(5, 5).ToArgb());
                // "circle" maps to the all-red bitmap, which fills the 10 by 10 target.
                editor.PaintValue(new PaintValueEventArgs(new Context(descriptor), "circle", g, new Rectangle(0, 0, 10, 10)));
                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(5, 5).ToArgb());
            }
        }

        [Fact]
        public void SizeConverterListsWidthThenHeight()
        {
            var properties = new FsSizeConverter().GetProperties(null, new Size(1, 2), null);
            // Width comes before Height, which is not alphabetical order.
            Assert.Equal(new[] { "Width", "Height" }, properties.Cast<PropertyDescriptor>().Select(p => p.Name));
        }
    }
}
