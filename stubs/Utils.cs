// Stand-in for the outside utility library: argument guards, localizer base classes and property-change interfaces.
using System;
using System.Collections.Generic;
using System.Resources;

namespace DevExpress.Utils {
    public static class Guard {
        public static void ArgumentNotNull(object value, string name) {
            if(value == null)
                throw new ArgumentNullException(name);
        }
    }
}

namespace DevExpress.Utils.Localization {
    using DevExpress.Utils.Localization.Internal;

    public abstract class XtraLocalizer<T> where T : struct, Enum {
        static ActiveLocalizerProvider<T> provider;
        Dictionary<T, string> stringTable;
        public static XtraLocalizer<T> Active {
            get => provider?.GetActiveLocalizer();
            set => provider?.SetActiveLocalizer(value);
        }
        protected static void SetActiveLocalizerProvider(ActiveLocalizerProvider<T> provider) {
            XtraLocalizer<T>.provider = provider;
        }
        // An id missing from the table gives an empty string.
        public virtual string GetLocalizedString(T id) {
            if(stringTable == null) {
                stringTable = new Dictionary<T, string>();
                PopulateStringTable();
            }
            return stringTable.TryGetValue(id, out string result) ? result : string.Empty;
        }
        protected void AddString(T id, string str) {
            stringTable[id] = str;
        }
        public abstract XtraLocalizer<T> CreateResXLocalizer();
        public abstract string Language { get; }
        protected abstract void PopulateStringTable();
    }

    // Reads each string from resources by the id's name; the embedded localizer answers what they lack.
    public abstract class XtraResXLocalizer<T> : XtraLocalizer<T> where T : struct, Enum {
        readonly XtraLocalizer<T> embeddedLocalizer;
        ResourceManager manager;
        protected XtraResXLocalizer(XtraLocalizer<T> embeddedLocalizer) {
            this.embeddedLocalizer = embeddedLocalizer;
        }
        protected abstract ResourceManager CreateResourceManagerCore();
        public override string GetLocalizedString(T id) {
            manager ??= CreateResourceManagerCore();
            string result = null;
            try {
                result = manager?.GetString(id.ToString());
            } catch(MissingManifestResourceException) {
            }
            return result ?? embeddedLocalizer.GetLocalizedString(id);
        }
        public override XtraLocalizer<T> CreateResXLocalizer() => this;
        public override string Language => embeddedLocalizer.Language;
        protected override void PopulateStringTable() { }
    }

    public static class XtraLocalizer {
        public static ResourceManager CreateResourceManager<T>(XtraResXLocalizer<T> localizer, string baseName, Type resourceFinder) where T : struct, Enum {
            return new ResourceManager(baseName, resourceFinder.Assembly);
        }
    }
}

namespace DevExpress.Utils.Localization.Internal {
    using DevExpress.Utils.Localization;

    public abstract class ActiveLocalizerProvider<T> where T : struct, Enum {
        readonly XtraLocalizer<T> defaultLocalizer;
        XtraLocalizer<T> activeLocalizer;
        protected ActiveLocalizerProvider(XtraLocalizer<T> defaultLocalizer) {
            this.defaultLocalizer = defaultLocalizer;
        }
        // Setting null returns to the default localizer.
        public XtraLocalizer<T> GetActiveLocalizer() => activeLocalizer ?? defaultLocalizer;
        public void SetActiveLocalizer(XtraLocalizer<T> localizer) {
            activeLocalizer = localizer;
        }
    }

    public class DefaultActiveLocalizerProvider<T> : ActiveLocalizerProvider<T> where T : struct, Enum {
        public DefaultActiveLocalizerProvider(XtraLocalizer<T> defaultLocalizer) : base(defaultLocalizer) { }
    }
}

namespace DevExpress.Docs.Core.Internal {
    public interface IPropertyChangeListener {
        void OnChange(object sender, string propertyName);
    }

    public interface IPropertyChangeNotifier {
        void AddChangeListener(IPropertyChangeListener listener);
        void RemoveChangeListener(IPropertyChangeListener listener);
    }
}
