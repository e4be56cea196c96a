// Stand-in for Tormera.Common's settings support (the maker's shared library, not served):
// settings copying, localized PropertyGrid names, descriptions and categories, and the display
// attribute that DialUpNetworkSettings carries.
using System;
using System.ComponentModel;
using System.Linq;
using System.Resources;

namespace Tormera.Common
{
    public interface ISettingsObject
    {
        bool CopySettingsFrom(object source);
        bool CopySettingsTo(object destination);
    }

    /// <summary>
    /// Shows each property in a PropertyGrid under the display name and description found under
    /// its name and name + "Description" in the resources of the type's full name + "Text".
    /// </summary>
    public abstract class GlobalizedObjectBase : ICustomTypeDescriptor
    {
        internal static ResourceManager TextResources(Type type)
        {
            return new ResourceManager(type.FullName + "Text", type.Assembly);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var resources = TextResources(GetType());
            return new PropertyDescriptorCollection(TypeDescriptor.GetProperties(this, attributes, true)
                .Cast<PropertyDescriptor>()
                .Select(p => (PropertyDescriptor)new GlobalizedPropertyDescriptor(p, resources))
                .ToArray());
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return TypeDescriptor.GetDefaultProperty(this, true); }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        private sealed class GlobalizedPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor _inner;
            private readonly ResourceManager _resources;

            public GlobalizedPropertyDescriptor(PropertyDescriptor inner, ResourceManager resources) : base(inner)
            {
                _inner = inner;
                _resources = resources;
            }

            public override string DisplayName { get { return _resources.GetString(Name) ?? _inner.DisplayName; } }
            public override string Description { get { return _resources.GetString(Name + "Description") ?? _inner.Description; } }
            public override Type ComponentType { get { return _inner.ComponentType; } }
            public override bool IsReadOnly { get { return _inner.IsReadOnly; } }
            public override Type PropertyType { get { return _inner.PropertyType; } }
            public override bool CanResetValue(object component) { return _inner.CanResetValue(component); }
            public override object GetValue(object component) { return _inner.GetValue(component); }
            public override void ResetValue(object component) { _inner.ResetValue(component); }
            public override void SetValue(object component, object value) { _inner.SetValue(component, value); }
            public override bool ShouldSerializeValue(object component) { return _inner.ShouldSerializeValue(component); }
        }
    }

    /// <summary>
    /// A category whose name is looked up under the key in the resources of the type's full name +
    /// "Text".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly Type _type;

        public LocalizedCategoryAttribute(Type type, string key) : base(key)
        {
            _type = type;
        }

        protected override string GetLocalizedString(string value)
        {
            return GlobalizedObjectBase.TextResources(_type).GetString(value);
        }
    }

    /// <summary>
    /// Names the assembly and type that display a settings class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class QuixoteDisplayAttribute : Attribute
    {
        public QuixoteDisplayAttribute(string assemblyName, string typeName)
        {
            AssemblyName = assemblyName;
            TypeName = typeName;
        }

        public string AssemblyName { get; private set; }
        public string TypeName { get; private set; }
    }
}
