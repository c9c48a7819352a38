/*
 * Plain data holder for one command entry: an enabled flag, the command text, a list of entry
 * strings and a comment. Each is a field behind a get/set property, with no checks or defaults.
 */
using System.Collections.Generic;

namespace BoX2DeviceTypePlugin.Api.JsonModels
{
    public class BoX2JsonCommandModel
    {
        private bool enabled;
        private string command;
        /// <summary>
        /// Null until assigned; nothing here creates the list, so callers must set it before adding
        /// entries.
        /// </summary>
        private List<string> entry;
        private string comment;

        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                this.enabled = value;
            }
        }

        public string Command
        {
            get
            {
                return this.command;
            }

            set
            {
                this.command = value;
            }
        }

        /// <summary>
        /// The setter stores the given list itself, so later changes to that list show through this
        /// property.
        /// </summary>
        public List<string> Entry
        {
            get
            {
                return this.entry;
            }

            set
            {
                this.entry = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }

            set
            {
                this.comment = value;
            }
        }
    }
}
