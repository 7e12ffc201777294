/*
 * Property-grid type editor that edits a value in a modal multi-line text dialog. EditValue gets
 * the editor service from the provider and turns the value into a display string. It reads the
 * title, description and read-only flag from an ArgumentsAttribute on the property, shows the
 * dialog, then converts the text back. Subclasses can override the conversion and validation
 * hooks; validation reaches the dialog as a callback. Without a context, property descriptor or
 * editor service, the value comes back untouched.
 */
using lanviTor.Infrastructure.Annotations;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace lanviTor.Windows
{
    public class FsMultiLineTextEditor : UITypeEditor
    {
        #region Nested type: ArgumentsAttribute

        [AttributeUsage(AttributeTargets.Property)]
        public sealed class ArgumentsAttribute : Attribute
        {
            /// <summary>
            /// Default with empty title and description and editing allowed, built by GetArguments
            /// when the property carries no attribute.
            /// </summary>
            internal ArgumentsAttribute()
                : this(String.Empty, String.Empty)
            {
            }

            public ArgumentsAttribute(string title, string description, bool readOnly = false)
            {
                Title = title;
                Description = description;
                ReadOnly = readOnly;
            }

            public string Title { get; private set; }
            public string Description { get; private set; }
            public bool ReadOnly { get; private set; }
        }

        #endregion

        /// <summary>
        /// Cleared and looked up again at the start of each EditValue call; stays null when the
        /// provider offers no editor service.
        /// </summary>
        protected IWindowsFormsEditorService Service { get; private set; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (context == null || context.PropertyDescriptor == null)
                return value;

            CreateService(provider);
            if (Service == null)
                return value;

            // In the base class a non-string value becomes null here, so the dialog opens empty.
            var displayString = ConvertToDisplayString(context, value);
            var arguments = GetArguments(context);
            var result = ShowDialog(context, displayString, arguments);
            // On cancel ShowDialog hands back the unchanged display string, and that string still
            // passes through ConvertFromDisplayString.
            return ConvertFromDisplayString(context, result);
        }

        [NotNull]
        protected virtual ArgumentsAttribute GetArguments([NotNull] ITypeDescriptorContext context)
        {
            if (context.PropertyDescriptor == null)
                return new ArgumentsAttribute();

            // If several attributes are found, only the first is used.
            return context.PropertyDescriptor.Attributes.OfType<ArgumentsAttribute>().FirstOrDefault()
                ?? new ArgumentsAttribute();
        }

        protected virtual object ConvertFromDisplayString([NotNull] ITypeDescriptorContext context, string display)
        {
            return display;
        }

        protected virtual string ConvertToDisplayString([NotNull] ITypeDescriptorContext context, object value)
        {
            return value as string;
        }

        /// <summary>
        /// Passed to the dialog as a delegate in ShowDialog; a subclass can rewrite the text
        /// through the ref parameter, while the base returns OK and leaves it alone.
        /// </summary>
        protected virtual DialogResult ValidateDisplayString([NotNull] ITypeDescriptorContext context, ref string result)
        {
            return DialogResult.OK;
        }

        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Windows.Forms.DialogResult.ToString")]
        private string ShowDialog([NotNull] ITypeDescriptorContext context, string value, ArgumentsAttribute args)
        {
            // The lambda captures context so that validation knows which property is being edited.
            using (var dlg = new FsMultiLineTextEditorDialog(args.Title, args.Description, value, args.ReadOnly, (ref string s) => ValidateDisplayString(context, ref s)))
            {
                if (ShowDialog(dlg) == DialogResult.OK)
                    value = dlg.Value;
            }
            return value;
        }

        /// <summary>
        /// Goes through the editor service when one is set; otherwise it shows the form as an
        /// ordinary modal dialog.
        /// </summary>
        private DialogResult ShowDialog(Form form)
        {
            if (Service != null)
                return Service.ShowDialog(form);

            return form.ShowDialog();
        }

        private void CreateService(IServiceProvider provider)
        {
            // Each edit asks its own provider, as one editor instance serves every property grid.
            Service = null;

            if (provider == null)
                return;

            Service = provider.GetService(typeof(IWindowsFormsEditorService))
                as IWindowsFormsEditorService;
        }
    }
}
