/*
 * Plain data holder for a whole configuration: a list of BoX2JsonCommandModel commands plus a
 * creation date, version and serial number, all kept as strings. The properties do no validation
 * or conversion, so the date and version are stored exactly as given, and every field stays null
 * until set.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace BoX2DeviceTypePlugin.Api.JsonModels
{
    public class BoX2JsonConfigModel
    {
        /// <summary>
        /// Null on a new instance, so code that adds commands must assign a list first.
        /// </summary>
        private List<BoX2JsonCommandModel> commands;        
        private string creationDate;
        private string version;
        private string serialNumber;


        /// <summary>
        /// The setter keeps the caller's list reference rather than a copy.
        /// </summary>
        public List<BoX2JsonCommandModel> Commands
        {
            get
            {
                return this.commands;
            }

            set
            {
                this.commands = value;
            }
        }

        public string CreationDate
        {
            get
            {
                return this.creationDate;
            }

            set
            {
                this.creationDate = value;
            }
        }

       

        public string Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

      
        /// <summary>
        /// A separate string from the portal object's SerialNumber; nothing here keeps the two in
        /// step.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }

            set
            {
                this.serialNumber = value;
            }
        }
    }
}
