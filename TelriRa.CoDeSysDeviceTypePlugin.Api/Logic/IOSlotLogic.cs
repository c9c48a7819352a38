using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.Api.IOs;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism;

namespace TelriRa.CoDeSysDeviceTypePlugin.Api.Logic
{
    /// <summary>
    /// Checks and repairs slot order and power for one IOObject. The last issue found is kept in
    /// Issue for the object to add.
    /// </summary>
    public class IOSlotLogic
    {
        private readonly IOObject ioObject;
        private IssueContext issue_Context;
        public IOSlotLogic(IOObject ioObject)
        {
            this.ioObject = ioObject;
        }

        public IssueContext Issue
        {
            get { return this.issue_Context; }
            set { this.issue_Context = value; }
        }

        /// <summary>
        /// We want to apply an order of slots specific to the type of slot.
        /// This method Checks that the order is correct
        /// </summary>
        /// <returns>if the order of slots is correct</returns>
        public bool IsSlotOrderValid()
        {
            // Uses reference equality on the slot objects, so only the order is compared.
            List<IOSlotObject> correctOrder = CreateSortedListByPriority();
            return ioObject.Slots.SequenceEqual(correctOrder);
        }

        /// <summary>
        /// Helper Method that creates the sorted order of slots.
        /// The sorted order is based on slot type.
        /// </summary>
        private List<IOSlotObject> CreateSortedListByPriority()
        {
            // OrderBy is stable, so slots with the same priority keep their current relative
            // order.
            return ioObject.Slots.OrderBy(PrioritizeSlot).ToList();
        }


        /// <summary>
        /// Verifies the slot order is correct
        /// </summary>
        public void VerifySlotOrder()
        {
            var slotObjects = CreateSortedListByPriority();
            for (int i = 0; i < slotObjects.Count; i++)
            {
                // Both lists hold the same slots, so indexing Slots by i stays within range.
                if (slotObjects[i] != ioObject.Slots[i])
                {
                    // The issue's action is Ignore, which re-sorts the slots into the order listed
                    // in the message.
                    this.Issue = new IssueContext(ioObject, this.Ignore);
                    var text = new StringBuilder();
                    // Each name is followed by a comma, including the last; a slot without a
                    // device adds an empty name.
                    slotObjects.ForEach(o => text.AppendFormat("{0},", o.Device?.Name));
                    this.Issue.Message = $"Slot order should be: {text}";
                    return;
                }
            }
        }
        /// <summary>
        /// Helper method that checks that the io have a valid power setup.
        /// It verifies in order
        /// - slot power consumption
        /// - slot requires power (must have preceding recommended power slots).
        /// </summary>
        public void VerifySlotPowerConsumption()
        {
            // Runs only when no order issue exists. The recommended-module check then runs only
            // when the power check found nothing.
            if (this.Issue == null)
            {
                this.InvestigateSlotsDependingOnPowerConsumtion(this.ioObject.Slots.ToList());
            }

            if (this.Issue == null)
            {
                this.InvestigateSlotsWithRecommendedPowerSlots(this.ioObject.Slots.ToList());
            }
        }

        /// <summary>
        /// Evaluates all slots and sort them by their slot type priority. 
        /// Removes the existing list when over and replaces it with the sorted list. 
        /// </summary>
        public void SortSlotsDependingOnSlotType()
        {
            var sortedSlots = CreateSortedListByPriority();
            // Clearing and re-adding raises collection events; Ignore detaches the object's
            // handlers before calling this.
            this.ioObject.Slots.Clear();
            this.ioObject.Slots.AddRange(sortedSlots);
        }

        /// <summary>
        /// Investigates the power consumption of the current slots and refreshes the slot collection.
        /// </summary>
        public void InvestigateSlotsDependingOnPowerConsumtion()
        {
            // Works on a copy, then writes it back, so Slots is rebuilt even though the private
            // overload does not reorder.
            var slotObjects = this.ioObject.Slots.ToList();
            this.InvestigateSlotsDependingOnPowerConsumtion(slotObjects);
            this.ioObject.Slots.Clear();
            this.ioObject.Slots.AddRange(slotObjects);
        }

        /// <summary>
        /// Investigates the recommended power slots of the current slots and refreshes the slot collection.
        /// </summary>
        public void InvestigateSlotsWithRecommendedPowerSlots()
        {
            var slotObjects = this.ioObject.Slots.ToList();
            this.InvestigateSlotsWithRecommendedPowerSlots(slotObjects);
            this.ioObject.Slots.Clear();
            this.ioObject.Slots.AddRange(slotObjects);
        }

        /// <summary>
        /// Creates an issue suggesting a power module at the first slot where the power runs out.
        /// </summary>
        /// <param name="slotObjects">The slots to be controlled.</param>
        private void InvestigateSlotsDependingOnPowerConsumtion(List<IOSlotObject> slotObjects)
        {
            this.Issue = null;
            // Running power budget along the slots. Example: Power 100 with slots -40, -50, -20
            // leaves 10 after two slots; the third would reach -10, so the issue is for index 2,
            // shown as slot 3.
            var power = this.ioObject.Power;
            for (int slotIndex = 0; slotIndex < slotObjects.Count; slotIndex++)
            {
                var currentSlot = slotObjects[slotIndex];
                // Slots without a loaded device are skipped.
                if (currentSlot.Device == null)
                {
                    continue;
                }

                // A budget of exactly zero is still accepted.
                if (power + currentSlot.Power >= 0)
                {
                    power += currentSlot.Power;
                }
                else
                {
                    // Looks for a PowerOut slot placed after the failing slot. Without one,
                    // available power modules are suggested; with one, an insert is suggested.
                    if (slotObjects.FirstOrDefault(o => o.SlotType == SlotType.PowerOut && slotObjects.IndexOf(o) > slotIndex) == null)
                    {
                        // Didn't exist any power module. Suggest the available power modules. 
                        this.CreateInsertModuleSuggestionIssueWithoutParentDevice(slotIndex);
                    }
                    else
                    {
                        // Exists a power module that we can expand with, add issue that it is possible to continue setup 
                        this.CreateInsertModuleSuggestion(slotIndex);
                    }

                    // Only the first slot where power runs out is reported.
                    return;
                }
            }
        }

        /// <summary>Creates an insert module suggestion issue for the slot where the power runs out.</summary>
        /// <param name="slotIndex">The slot index.</param>
        private void CreateInsertModuleSuggestion(int slotIndex)
        {
            // slotIndex is zero-based; the message shows it one-based.
            this.Issue = new IssueContext(this.ioObject, c => c.Ignore(), IssueType.Critical) { Message = string.Format(PluginTexts.USE_INLINE_MODULE_MESSAGE, (slotIndex + 1)) };
        }

        /// <summary>
        /// Validates that all slots have a preceding power ouput if recommended is stated.
        /// </summary>
        /// <param name="slotObjects">The slots to be controlled.</param>
        private void InvestigateSlotsWithRecommendedPowerSlots(List<IOSlotObject> slotObjects)
        {
            // Starts true, so slots requiring a power module are accepted until a slot without
            // requirements appears.
            var lastOccuranceOk = true;
            for (int slotIndex = 0; slotIndex < slotObjects.Count; slotIndex++)
            {
                var slotDevice = slotObjects[slotIndex].Device as IOSlotDevice;
                if (slotDevice == null)
                    continue;

                // A PowerOut slot restores coverage only if some slot in the list names it as a
                // recommended module.
                if (slotDevice.SlotType == SlotType.PowerOut)
                {
                    // A power module that is recommended by any slot covers the following slots.
                    if (slotObjects.Any(o => (o.Device as IOSlotDevice)?.RecommendedPowerModulesBeforeSlot.Any(c => c == slotDevice.Name) == true))
                        lastOccuranceOk = true;
                    continue;
                }

                // If we don't have any restricted preceding module we can skip this validation.
                if (slotDevice.RecommendedPowerModulesBeforeSlot.Count == 0)
                {
                    // A slot without requirements ends the coverage of the preceding power module.
                    lastOccuranceOk = false;
                    continue;
                }

                if (lastOccuranceOk)
                    continue;

                this.Issue = new IssueContext(this.ioObject, c => c.Ignore(), IssueType.Critical)
                { Message = string.Format(PluginTexts.INVALID_SLOT_TYPE, string.Join(", ", slotDevice.RecommendedPowerModulesBeforeSlot), slotDevice.Name, slotIndex) };
                return;
            }
        }

        /// <summary>The creates an issue that gives suggestion based on avaliable power device to choose from.</summary>
        /// <param name="slotIndex">The slot we want to add a power module to.</param>
        private void CreateInsertModuleSuggestionIssueWithoutParentDevice(int slotIndex)
        {
            // Stays empty when the device service cannot be resolved; otherwise its first entry is
            // the "Add power module" prompt.
            var sugestionList = new List<string>();
            try
            {
                // Only PowerOut devices that supply power, meaning Power greater than 0, are
                // offered.
                sugestionList = ServiceLocator.Current.GetInstance<IDeviceService>().GetAll().OfType<IOSlotDevice>().Where(z => z.SlotType == SlotType.PowerOut && z.Power > 0).Select(z => z.Name).ToList();
                sugestionList.Insert(0, "Add power module");
            }
            catch (Exception) // The device service isn't available. 
            {
            }

            // Insertion is offered only while another slot still fits under MaxExpansion;
            // otherwise only an information issue is raised.
            if (this.ioObject.Slots.Count < ((IODevice)ioObject.Device).MaxExpansion)
            {
                this.Issue = new PowerIssueContext(ioObject, null, null, sugestionList, this.CreateDevice, null, slotIndex) { Message = string.Format(PluginTexts.MISCONIFGURED_SLOT_POWER_INL_MODULE_INFORMATION, (slotIndex + 1)) };
            }
            else
            {
                // If we cant insert any slots, inform of power issue instead. 
                this.Issue = new IssueContext(this.ioObject, (string)null, string.Format(PluginTexts.MISCONIFGURED_SLOT_POWER_INFORMATION, (slotIndex + 1)), c => { }, IssueType.Critical);
            }
        }

        /// <summary>Instantiate demanded power module and insert at demanding slot.</summary>
        /// <param name="issueContext">This object issue context.</param>
        private void CreateDevice(IssueContext issueContext)
        {
            // The issue is cleared before the slot is inserted; the insert itself triggers a new
            // check through the collection handlers.
            this.Issue = null;

            // Remove issue.
            this.ioObject.Issues.Remove(issueContext);

            var powerIssueContext = (PowerIssueContext)issueContext;
            // Returns after the issue is removed, so a head without an IODevice just loses the
            // issue.
            if (!(this.ioObject.Device is IODevice))
                return;

            // Insert demanded powermodule at targeted slot.
            var powerDevice = ServiceLocator.Current.GetInstance<IDeviceService>().GetByName(powerIssueContext.SelectedOption) as IOSlotDevice;
            if (powerDevice == null)
                return;

            // Copies the device's Power onto the new slot, so the power budget counts it at once.
            var newPowerObject = new IOSlotObject { Device = powerDevice, RelativeDataTemplateKey = powerDevice.RelativeDataTemplateKey, Power = powerDevice.Power };
            // PowerIndex places the module at the slot where power ran out, so it precedes that
            // slot.
            this.ioObject.Slots.Insert(powerIssueContext.PowerIndex, newPowerObject);
        }

        /// <summary>Removes the issue, sorts the slots and validates the power consumption again.</summary>
        /// <param name="issueContext">The slot order issue context.</param>
        private void Ignore(IssueContext issueContext)
        {
            // Handlers stay detached while sorting, so Clear and AddRange do not run OnHasChanged
            // for each change.
            this.Issue = null;

            this.ioObject.Issues.Remove(issueContext);
            this.ioObject.DisableSlotCollectionChanges();
            this.SortSlotsDependingOnSlotType();

            // Only the power budget is checked again; the recommended-module check is not repeated
            // here.
            this.InvestigateSlotsDependingOnPowerConsumtion();
            this.ioObject.EnableSlotCollectionChanges();
            // Names must be renumbered here because the collection handlers were detached during
            // the sort.
            this.ioObject.UpdateSlotNames();

            if (Issue == null)
                return;

            this.Issue.Reset();
            this.ioObject.Issues.Add(this.Issue);
        }

        /// <summary>This creates a priority order for the elements.</summary>
        /// <param name="slotObject">Slot to determine value.</param>
        /// <returns>The Slot sord order value.</returns>
        private SlotSordOrder PrioritizeSlot(IOSlotObject slotObject)
        {
            // A power module takes the sort order value of the slot that follows it. 
            return PrioritizeSlot(slotObject, s => this.GetNextSlot(s));
        }

        /// <summary>This returns the slot that follows the given slot.</summary>
        /// <param name="slotObject">Current slot.</param>
        /// <returns>The next slot.</returns>
        private IOSlotObject GetNextSlot(IOSlotObject slotObject)
        {
            // Follows the current order of Slots by reference; it returns null for the last slot.
            return this.ioObject.Slots.SkipWhile(slot => slotObject != slot).Skip(1).FirstOrDefault();
        }

        /// <summary>The priorities the slot.</summary>
        /// <param name="slotObject">The slot object to prioritize.</param>
        /// <param name="getNext">Function to determine next valid object.</param>
        /// <returns></returns>
        private static SlotSordOrder PrioritizeSlot(IOSlotObject slotObject, Func<IOSlotObject, IOSlotObject> getNext)
        {
            // The loop body always returns, so it acts as an if. A chain of power modules takes
            // the priority of the first slot after it that is not a power module, and a trailing
            // power module gets No.
            while (slotObject.SlotType == SlotType.PowerOut)
            {
                var nextSlot = getNext(slotObject);
                if (nextSlot != null == false)
                    return SlotSordOrder.No;
                
                return PrioritizeSlot(nextSlot, getNext);
            }

            return IsIoSlot(slotObject) ? SlotSordOrder.No : SlotSordOrder.Yes;
        }

        private static bool IsIoSlot(IOSlotObject slotObject)
        {
            // Digital and Analog slots get No; every other type except a power module gets Yes.
            return slotObject.SlotType == SlotType.Digital || slotObject.SlotType == SlotType.Analog;
        }
    }
}
