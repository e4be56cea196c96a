namespace Tormera.Communications
{
  /// <summary>
  ///   A strongly-typed resource class, for looking up localized strings, etc.
  /// </summary>
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal class TcpChannelSettingsText
  {
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal TcpChannelSettingsText()
    {
    }

    /// <summary>
    ///   Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(resourceMan, null))
        {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Tormera.Communications.TcpChannelSettingsText", typeof(TcpChannelSettingsText).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    /// <summary>
    ///   Overrides the current thread's CurrentUICulture property for all
    ///   resource lookups using this strongly typed resource class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
      get
      {
        return resourceCulture;
      }
      set
      {
        resourceCulture = value;
      }
    }

    internal static string AddressCategory
    {
      get { return ResourceManager.GetString("AddressCategory", resourceCulture); }
    }

    internal static string AdvancedCategory
    {
      get { return ResourceManager.GetString("AdvancedCategory", resourceCulture); }
    }

    internal static string DescriptionFormat
    {
      get { return ResourceManager.GetString("DescriptionFormat", resourceCulture); }
    }

    internal static string Host
    {
      get { return ResourceManager.GetString("Host", resourceCulture); }
    }

    internal static string HostDescription
    {
      get { return ResourceManager.GetString("HostDescription", resourceCulture); }
    }

    internal static string InvalidDescription
    {
      get { return ResourceManager.GetString("InvalidDescription", resourceCulture); }
    }

    internal static string InvalidPortFormat
    {
      get { return ResourceManager.GetString("InvalidPortFormat", resourceCulture); }
    }

    internal static string Port
    {
      get { return ResourceManager.GetString("Port", resourceCulture); }
    }

    internal static string PortDescription
    {
      get { return ResourceManager.GetString("PortDescription", resourceCulture); }
    }

    internal static string ReceiveBufferSize
    {
      get { return ResourceManager.GetString("ReceiveBufferSize", resourceCulture); }
    }

    internal static string ReceiveBufferSizeDescription
    {
      get { return ResourceManager.GetString("ReceiveBufferSizeDescription", resourceCulture); }
    }

    internal static string ReceiveTimeout
    {
      get { return ResourceManager.GetString("ReceiveTimeout", resourceCulture); }
    }

    internal static string ReceiveTimeoutDescription
    {
      get { return ResourceManager.GetString("ReceiveTimeoutDescription", resourceCulture); }
    }

    internal static string SendBufferSize
    {
      get { return ResourceManager.GetString("SendBufferSize", resourceCulture); }
    }

    internal static string SendBufferSizeDescription
    {
      get { return ResourceManager.GetString("SendBufferSizeDescription", resourceCulture); }
    }

    internal static string SendTimeout
    {
      get { return ResourceManager.GetString("SendTimeout", resourceCulture); }
    }

    internal static string SendTimeoutDescription
    {
      get { return ResourceManager.GetString("SendTimeoutDescription", resourceCulture); }
    }
  }
}
