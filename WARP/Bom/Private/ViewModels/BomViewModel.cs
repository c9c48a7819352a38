/*
 * Keeps one merged bill of materials for the open project and lets the user export it to an Excel
 * workbook or post it to an online store. Reset rebuilds the list from every repository object and
 * the sub-objects of parents, asks the BOM service for their items, merges items by part number
 * and applies the maximum-quantity rule. Repository collection or property changes, sub-object
 * collection changes, and project open or close all call Reset. Reset first drops its old
 * sub-object subscriptions so that each parent is hooked once. The export command writes a fixed
 * set of BomItem properties by reflection, and the store command posts the items as JSON and opens
 * the address the store returns.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Interfaces;
using TelriRa.AutomationPortal.Api.Repository;
using TelriRa.AutomationPortal.Data.Private;
using TelriRa.AutomationPortal.Project;
using TelriRa.Common.Project;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using Microsoft.Practices.Prism.Commands;
using OfficeOpenXml;
using System.Windows.Forms;
using OfficeOpenXml.Style;
using MessageBox = System.Windows.Forms.MessageBox;

#endregion

namespace TelriRa.AutomationPortal.Bom.Private.ViewModels
{
    [ExportViewModel("BomViewModel")]
    internal class BomViewModel : ViewModelBase, IProjectAware
    {
        private const string BaseAddress = "http://parts-shop.example/";
        /// <summary>
        /// SendToStore joins this to BaseAddress, so the request URI ends with a slash and a
        /// relative Location header resolves beneath this path.
        /// </summary>
        private const string RelativePath = "api/BomItems/";

        private readonly IRepository<IPortalObject> _portalObjectRepository;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IBomService _bomService;
        private readonly IBrowserService _browserService;
        public const string ExportName = "BomViewModel";
        /// <summary>
        /// Parents whose SubPortalObjectsChanged event is hooked, so UnsubscribeFromAll can unhook
        /// them before Reset hooks them again; without this list, each Reset would stack another
        /// handler.
        /// </summary>
        private readonly List<IHasSubPortalObjects> _subscriptions = new List<IHasSubPortalObjects>();
        private  SaveFileDialog dlg;
        /// <summary>
        /// Kept across exports so the save dialog offers the last chosen path; it is "EXCEL.xlsx"
        /// until a file is first saved.
        /// </summary>
        private string filename;

        private IReadOnlyList<BomItem> _bomItems;

        private DelegateCommand _sendToExcelCommand;
        private ICommand _sendTospreadSheetCommand;

        [ImportingConstructor]
        public BomViewModel(IRepository<IPortalObject> portalObjectRepository, IProjectAwareService projectAwareService,
            IMessageBoxService messageBoxService, IBomService bomService, IBrowserService browserService)
        {
            _portalObjectRepository = portalObjectRepository;
            _messageBoxService = messageBoxService;
            _bomService = bomService;
            _browserService = browserService;
            ExportToExcelCommand = new DelegateCommand(SendTospreadSheetCommand);
            SendToStoreCommand = new AsyncDelegateCommand(SendToStore);

            // Reset runs before the repository events are hooked, so BomItems is filled as soon as
            // the view model is built.
            Reset();
            projectAwareService.Register(this);
            _portalObjectRepository.CollectionChanged += OnCollectionChanged;
            _portalObjectRepository.EntityPropertyChanged += OnEntityPropertyChanged;
        }

        public IReadOnlyList<BomItem> BomItems
        {
            get => _bomItems;
            // Reset replaces the whole list instead of changing it in place, so one notification
            // here refreshes any bound view.
            set
            {
                _bomItems = value;
                NotifyPropertyChanged(nameof(BomItems));
            }
        }

        public DelegateCommand ExportToExcelCommand
        {
            get =>this._sendToExcelCommand;

            private set => this._sendToExcelCommand = value;
        }

        public ICommand SendToStoreCommand
        {
            get => _sendTospreadSheetCommand;
            private set => _sendTospreadSheetCommand = value;
        }

        private void SendTospreadSheetCommand()
        {
            var bomItems = BomItems;

            dlg = new SaveFileDialog { Filter = "Excel Files (*.xlsx)|*.xlsx" };

            if (string.IsNullOrEmpty(filename)) filename = "EXCEL.xlsx";
            dlg.FileName = filename;

            if (dlg.ShowDialog() != DialogResult.OK) return;
            filename = dlg.FileName;


            // One list serves as both the header text and the property names read from each item,
            // so its order sets the column order.
            var dataTab = datatableSet();


            using (var excelpackage = new ExcelPackage())
            {
                var excelworksheet = excelpackage.Workbook.Worksheets.Add("Bom Excel");
                // Row 1 holds the headers; the item loop below increments row before writing, so
                // data starts at row 2.
                int row = 1, col = 1;
           


                foreach (var titans in dataTab)
                {
                    var cell = excelworksheet.Cells[row, col];
                    cell.Value = titans;
                    Headerdatatableset(cell);
                    col += 1;
                }

                foreach (BomItem bomItem in bomItems)
                {
                    col = 1;
                    row++;

                    foreach (var titans in dataTab)
                    {
                        // Each name in dataTab has to match a public property of BomItem; a null
                        // property value is written as an empty string.
                        var excelObject = bomItem.GetType().GetProperty(titans).GetValue(bomItem);
                        excelworksheet.Cells[row, col].Value = excelObject ?? string.Empty;
                        col += 1;


                    }
                }
                for (var col2 = 0; col2 < dataTab.Count; col2++)
                {
                    // EPPlus columns are 1-based, so index 0 of dataTab maps to column 1.
                    excelworksheet.Column(1 + col2).AutoFit();
                }
           
                try
                {
                     excelpackage.SaveAs(new FileInfo(filename));
                }
                catch (System.InvalidOperationException)
                {

                    _messageBoxService.ShowError("Please close the excel file and try again!");
                }
               
               // Opens the saved path with whatever program the shell associates with .xlsx files.
               Process.Start(filename);
            }
        }

        private static List<string> datatableSet()
        {
            return new List<string>()
            {
                "OrderType",
                "Quantity",
                "Unit",
                "PartNumber",
                "Description",
               
            };
        }

        /// <summary>
        /// Styles one header cell as bold white text on a solid blue fill.
        /// </summary>
        private static void Headerdatatableset(ExcelRange cell)
        {
            cell.Style.Fill.PatternType = ExcelFillStyle.Solid;
            cell.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.DodgerBlue);
            cell.Style.Font.Color.SetColor(System.Drawing.Color.White);
            cell.Style.Font.Bold = true;
        }

        private void Reset()
        {
            UnsubscribeFromAll();

            // Objects are read fresh from the repository each time; nothing from the previous
            // BomItems is reused.
            var portalObjects = _portalObjectRepository.GetAll();

            var bomItems = new List<BomItem>();

            foreach (var portalObject in portalObjects)
            {
                AddBomItems(portalObject, bomItems);

                if (portalObject is IHasSubPortalObjects subPortalObjectParent)
                {
                    foreach (var subPortalObject in subPortalObjectParent.SubPortalObjects)
                    {
                        AddBomItems(subPortalObject, bomItems);
                    }

                    subPortalObjectParent.SubPortalObjectsChanged += OnSubPortalObjectsCollectionChanged;
                    _subscriptions.Add(subPortalObjectParent);
                }
            }

            // Items are merged by PartNumber, and all fields except Quantity come from the first
            // item in each group; for example, two "A" entries with quantities 2 and 3 become one
            // "A" with quantity 5.
            var items = bomItems
                .GroupBy(x => x.PartNumber, x => x, (x, y) => new BomItem
                {
                    PartNumber = y.First().PartNumber,
                    Name = y.First().Name,
                    Description = y.First().Description,
                    Quantity = y.Sum(z => z.Quantity),
                    MaxQuantity = y.First().MaxQuantity,
                    Unit = y.First().Unit,
                })
                .ToArray();

            for (var index = 0; index < items.Length; index++)
            {
                var item = items[index];
                // A positive MaxQuantity overrides the summed total, so a summed 5 with
                // MaxQuantity 1 becomes 1; a MaxQuantity of zero or less keeps the sum.
                if (item.MaxQuantity > 0)
                {
                    item.Quantity = item.MaxQuantity;
                }
            }

            BomItems = new List<BomItem>(items);
        }

        /// <summary>
        /// Adds items only for objects that have an IEditDevice with BomInfo set and that are also
        /// IBomItemContainer; any other object adds nothing.
        /// </summary>
        private void AddBomItems(IPortalObject portalObject, List<BomItem> bomItems)
        {
            if (!(portalObject.Device is IEditDevice editDevice))
            {
                return;
            }

            if (((IEditDevice)portalObject.Device).BomInfo == null)
            {
                return;
            }

            if (!(portalObject is IBomItemContainer container))
            {
                return;
            }

            var addition = GetBomItems(container);
            bomItems.AddRange(addition);
        }

        private IEnumerable<BomItem> GetBomItems(IBomItemContainer container)
        {
            return _bomService.GetBomItems(container);
        }

        /// <summary>
        /// Clearing the list after unhooking keeps _subscriptions limited to the parents found by
        /// the latest Reset.
        /// </summary>
        private void UnsubscribeFromAll()
        {
            foreach (var item in _subscriptions)
            {
                item.SubPortalObjectsChanged -= OnSubPortalObjectsCollectionChanged;
            }

            _subscriptions.Clear();
        }

        /// <summary>
        /// Any add, remove or reset in the repository triggers a full rebuild of the list.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Reset();
        }

        private void OnEntityPropertyChanged(object sender, EntityPropertyChangedEventHandler<IPortalObject> entityPropertyChangedEventHandler)
        {
            Reset();
        }

        private void OnSubPortalObjectsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Reset();
        }

        public void ProjectOpened()
        {
            Reset();
        }

        /// <summary>
        /// Nothing happens on closing; the list is rebuilt only once the project has closed.
        /// </summary>
        public void ProjectClosing()
        {
        }

        public void ProjectClosed()
        {
            Reset();
        }

        async Task SendToStore()
        {
              // Select is lazy, so each DTO is created while the request body is being serialized.
              var bomitem = this.BomItems.Select(c => new BomItemDto(c)); //create a list of bomitems

              var requestUri = string.Format("{0}{1}", BaseAddress, RelativePath);

            try
            {
                using (var client= HttpClientFactory.Create())
                {
                    HttpResponseMessage response = await client.PostAsJsonAsync(requestUri, bomitem);

                    // The store answers with a Location header that points at the page to open; a
                    // relative value is resolved against the request URI.
                    Uri url = response.Headers.Location;

                    if (url != null && !url.IsAbsoluteUri)
                    {
                        url = new Uri(new Uri(requestUri), url);
                    }

                    // Only absolute http or https addresses are passed on to the browser service;
                    // a missing header or any other scheme shows a message instead.
                    if (url == null || (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps))
                    {
                        MessageBox.Show("The store did not return a valid web address.");
                        return;
                    }

                    _browserService.OpenExternal(url);
                }



            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
    }
}
