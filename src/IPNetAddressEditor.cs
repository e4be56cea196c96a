/*
 * Lets a PropertyGrid edit a host string in a drop-down. GetEditStyle asks for the drop-down
 * style, and EditValue loads the current value into an IPEditControl, shows it, and returns the
 * control's Host once the drop-down closes.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Tormera.Communications
{
	/// <summary>
	/// PropertyGrid editor that edits a host in a drop-down IPEditControl.
	/// </summary>
	internal class IPNetAddressEditor: UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var editorService = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (editorService == null)
			{
				// Without the editor service, the value comes back unchanged.
				return value;
			}
			// A value that is not a string becomes null, which Host turns into an empty host-name
			// entry.
			using (var editor = new IPEditControl { Host = value as string })
			{
				editorService.DropDownControl(editor);
				return editor.Host;
			}
		}
	}
}
