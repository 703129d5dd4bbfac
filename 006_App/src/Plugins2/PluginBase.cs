/*
 * Abstract base for plugins: subclasses supply the module, name, description, icon, visibility,
 * enabled state, filter matching, start and refresh, while the base only keeps the identifier
 * given to its constructor and returns it from GetIdentifier.
 */
using System.Drawing;

namespace Plugins2
{
    internal abstract class PluginBase
    {
        private readonly string identifier;

        /// <summary>
        /// The identifier is stored as given, with no null or empty check, and cannot change after
        /// construction.
        /// </summary>
        protected PluginBase(string identifier)
        {
            this.identifier = identifier;
        }

        public abstract string Module
        {
            get;
        }

        public abstract string Name
        {
            get;
        }
        public abstract string GetModule();
        public abstract string GetName();

        public abstract string Description
        {
            get;
        }

        public abstract bool Matches(
            string value, string filter);

        public abstract Image GetIcon();
        public abstract bool IsVisible();
        public abstract string GetDescription();
        public abstract bool IsEnabled();

        /// <summary>
        /// Enabled is the only member here with a setter, so the enabled state is the one value
        /// that outside code can change.
        /// </summary>
        public abstract bool Enabled
        {
            get;
            set;
        }

        public string GetIdentifier()
        {
            return identifier;
        }

        public abstract bool Start();
        public abstract void Refresh();
    }
}
