// Stand-in for Tormera.Common's services (the maker's shared library, not served): the process's
// StructureMap container, progress reporting, change notification for view models, the
// property service a host hands in, and the byte and dictionary extensions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace Tormera.Common
{
    /// <summary>
    /// One container for the process. The host configures it (with CommStreamsRegistry) and the
    /// library reads it.
    /// </summary>
    public static class ObjectFactory
    {
        private static readonly StructureMap.IContainer TheContainer = new StructureMap.Container();

        public static StructureMap.IContainer Container
        {
            get { return TheContainer; }
        }

        /// <summary>
        /// Null when nothing is registered for T.
        /// </summary>
        public static T TryGetInstance<T>()
        {
            return TheContainer.TryGetInstance<T>();
        }
    }

    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(string message, int maximum, int value)
        {
            Message = message;
            Maximum = maximum;
            Value = value;
        }

        public string Message { get; private set; }
        public int Maximum { get; private set; }
        public int Value { get; private set; }
    }

    public class SimpleProgressProvider
    {
        public event EventHandler<ProgressEventArgs> ProgressUpdate;

        public void RaiseProgressUpdate(string message, int maximum, int value)
        {
            ProgressUpdate.Raise(this, new ProgressEventArgs(message, maximum, value));
        }
    }

    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sets the field and raises PropertyChanged only when the value changes.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }
    }

    public static class Extensions
    {
        public static string ToHexString(this byte[] data)
        {
            return data.ToHexString(0, data.Length);
        }

        public static string ToHexString(this byte[] data, int offset, int count)
        {
            return data.ToHexString(offset, count, int.MaxValue);
        }

        /// <summary>
        /// Two hex digits a byte, space separated, a new line after each bytesPerLine; a count
        /// past the end stops at the end.
        /// </summary>
        public static string ToHexString(this byte[] data, int offset, int count, int bytesPerLine)
        {
            var end = (int)Math.Min((long)offset + count, data.Length);
            var text = new StringBuilder();
            for (var i = offset; i < end; i++)
            {
                if (i > offset) text.Append((i - offset) % bytesPerLine == 0 ? Environment.NewLine : " ");
                text.Append(data[i].ToString("X2"));
            }
            return text.ToString();
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }
    }
}

namespace Tormera.Common.Services
{
    /// <summary>
    /// The host's named properties; the host registers it in ObjectFactory's container.
    /// </summary>
    public interface IPropertyService
    {
        T GetValue<T>(string name);
    }
}

namespace Tormera.Common.Gui.ViewModel
{
    /// <summary>
    /// A list of options with one selected, the first at start.
    /// </summary>
    public class OptionSet<T> : NotifyPropertyChangedBase
    {
        private T _selectedValue;

        public OptionSet(IEnumerable<T> items)
        {
            ItemsSource = items.ToList();
            _selectedValue = ItemsSource.FirstOrDefault();
        }

        public IList<T> ItemsSource { get; private set; }

        public T SelectedValue
        {
            get { return _selectedValue; }
            set { SetField(ref _selectedValue, value, "SelectedValue"); }
        }

        /// <summary>
        /// Selects the first match; with none the selection stays.
        /// </summary>
        public void SelectItemMatching(Func<T, bool> predicate)
        {
            foreach (var item in ItemsSource.Where(predicate).Take(1))
            {
                SelectedValue = item;
            }
        }
    }
}
