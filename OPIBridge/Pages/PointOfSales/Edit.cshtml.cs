/*
 * Edits an existing workstation (point of sale) with dropdowns for its site and EFT client.
 * OnGetAsync loads the record by id and builds the lists only after a successful load. Any missing
 * record or lookup error sends a danger alert through TempData and redirects to /UI. OnPostAsync
 * saves through AddUpdatePointOfSaleAsync and treats a returned record with Id above zero as
 * success, redirecting with a TempData alert. A null result, a non-positive Id or an exception
 * instead sets AlertMessage and re-renders the form with the lists rebuilt, because they are not
 * posted back.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.RazorPages;
using System.ComponentModel.DataAnnotations;
using OPIBridge.Data.Interface;
using OPIBridge.Data;
using System.Data.SQLite;
using LANTARIX.WebAPI;
using System.Collections.Generic;
using System.Linq;
using OPIBridge.Model;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace OPIBridge.Pages.PointOfSales
{
    public class EditModel : PageModel
    {
        private readonly IPointOfSaleRepository PointOfSaleRepository;

        private readonly ISiteRepository SiteRepository;

        private readonly IEFTClientRepository EFTClientRepository;


        /// <summary>
        /// Carries an alert across the redirect to /UI; AlertMessage below is used only when this
        /// page re-renders itself.
        /// </summary>
        [TempData]
        public string AlertMessageJSON { get; set; }

        /// <summary>
        /// Bound from the form on POST; on GET it is assigned directly from the repository so the
        /// form opens prefilled.
        /// </summary>
        [BindProperty]
        public PointOfSale PointOfSale { get; set; }
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage => AlertMessage != null;

        /// <summary>
        /// Not bound, so null at the start of each request until SetSites and SetEFTClients run.
        /// </summary>
        public List<SelectListItem> ValueSites { get; set; }
        public List<SelectListItem> ValueEFTClients { get; set; }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="PointOfSaleRepository"></param>
        /// <param name="SiteRepository"></param>
        /// <param name="EFTClientRepository"></param>
        public EditModel(IPointOfSaleRepository PointOfSaleRepository, ISiteRepository SiteRepository, IEFTClientRepository EFTClientRepository)
        {
            this.PointOfSaleRepository = PointOfSaleRepository;
            this.SiteRepository = SiteRepository;
            this.EFTClientRepository = EFTClientRepository;
        }


        /// <summary>
        /// OnGet
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IActionResult> OnGetAsync(int id)
        {
            AlertMessageVM alert;

            try
            {
                // The id comes from the route or query string; this call is the only read of the
                // record on GET.
                PointOfSale = await this.PointOfSaleRepository.GetPointOfSaleAsync(id);

                // Check the result
                if (PointOfSale == null || PointOfSale.Id <= 0)
                {
                    // A null result and a record with Id 0 or below are both treated as not found.
                    // For id=12 the text reads: Workstation with id=12 not found.
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Workstation with id={0} not found", id)
                    };

                    AlertMessageJSON = JsonConvert.SerializeObject(alert);
                    return RedirectToPage("/UI");
                }
            }
            catch (Exception ex)
            {
                // A ResourceNotFoundException gives the same not-found text as a null result, so
                // both ways of missing look the same on /UI; SQLite and other errors include the
                // exception message.
                if (ex is ResourceNotFoundException)
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Workstation with id={0} not found", id)
                    };
                else if (ex is SQLiteException)
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Database operation exception on get Workstation (id={0}): {1}", id, ex.Message)
                    };
                else
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Exception on get Workstation (id={0}): {1}", id, ex.Message)
                    };

                // Every lookup failure leaves the edit page, so the form is never shown without a
                // loaded record.
                AlertMessageJSON = JsonConvert.SerializeObject(alert);
                return RedirectToPage("/UI");
            }

            // Reached only after a record with a positive Id was loaded.
            this.SetSites();
            this.SetEFTClients();

            return Page();
        }


        /// <summary>
        /// OnPostAsync
        /// </summary>
        /// <returns></returns>
        public async Task<IActionResult> OnPostAsync()
        {
            // Invalid input re-renders with the posted values and skips the save; the lists are
            // rebuilt since they are null on this request.
            if (!ModelState.IsValid)
            {
                this.SetSites();
                this.SetEFTClients();

                return Page();
            }

            AlertMessageVM alert;

            try
            {
                // Update the Workstation
                PointOfSale = await this.PointOfSaleRepository.AddUpdatePointOfSaleAsync(PointOfSale);

                // An Id above zero counts as saved. For Name "Till 1" and WorkstationNumber 5 the
                // text reads: Workstation "Till 1" (number: 5) was updated.
                if (PointOfSale != null && PointOfSale.Id > 0)
                {
                    // This is called to update the Workstation in UI
                    alert = new AlertMessageVM { 
                        Type = AlertMessageType.Success, 
                        Message = "Workstation \"" + PointOfSale.Name + "\" (number: " + PointOfSale.WorkstationNumber + ") was updated"
                    };
                    AlertMessageJSON = JsonConvert.SerializeObject(alert);

                    return RedirectToPage("/UI");
                }
                else
                {
                    // No redirect here: control leaves the try block and continues to the
                    // re-render after the catch, with this alert shown.
                    AlertMessage = new AlertMessageVM {
                        Type = AlertMessageType.Danger,
                        Message = "Failed to update Workstation"
                    };
                }
            }
            catch (Exception ex)
            {

                // The SQLite message text alone picks the alert. A match on "Name already exists"
                // yields a message naming the workstation number; any other SQLite error includes
                // the number and the raw message.
                if (ex is SQLiteException) {
                    if (ex.Message.Contains("Name already exists"))
                    {
                        AlertMessage = new AlertMessageVM
                        {
                            Type = AlertMessageType.Danger,
                            Message = "Workstation with number " + PointOfSale.WorkstationNumber + " already exist"
                        };
                    }
                    else
                    {
                        AlertMessage = new AlertMessageVM
                        {
                            Type = AlertMessageType.Danger,
                            Message = "Database operation exception on update Workstation " + PointOfSale.WorkstationNumber + ": " + ex.Message,
                        };
                    }
                }
                else
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Exception on update Workstation: " + ex.Message
                    };
                }

                // If the save threw, PointOfSale still holds the posted values, because the
                // assignment never ran; the form is re-rendered with them.
                this.SetSites();
                this.SetEFTClients();

                return Page();
            }

            // Reached only when the repository returned null or a record with Id 0 or below, after
            // AlertMessage was set above.
            this.SetSites();
            this.SetEFTClients();

            return Page();
        }

        #region Private methods

        /// <summary>
        /// Set the sites to the standard format of the Model
        /// </summary>
        private void SetSites()
        {
            // Fetches sites only when ValueSites is null or empty, blocking on .Result. A null
            // task, a null result or an empty set leaves ValueSites unchanged. Otherwise there is
            // one item per site, with the name as Text and the Id as Value.
            List<Site> Sites = new List<Site>();

            if (this.ValueSites == null || this.ValueSites.Count() == 0)
            {
                Sites = this.SiteRepository.GetSitesAsync()?.Result?.ToList();
            }

            if (Sites != null && Sites.Count() > 0)
            {
                this.ValueSites = new List<SelectListItem>();
                Sites.ForEach(s => ValueSites.Add(new SelectListItem
                {
                    Text = s.Name,
                    Value = s.Id.ToString()
                }));
            }
        }
        /// <summary>
        /// SetEFTClients
        /// </summary>
        private void SetEFTClients()
        {
            // Same as SetSites for EFT clients. A site with Id 3 named "North" would become Text
            // "North", Value "3", and clients map the same way.
            List<EFTClient> EFTClients = new List<EFTClient>();

            if (this.ValueEFTClients == null || this.ValueEFTClients.Count() == 0)
            {
                EFTClients = this.EFTClientRepository.GetEFTClientsAsync()?.Result?.ToList();
            }

            if (EFTClients != null && EFTClients.Count() > 0)
            {
                this.ValueEFTClients = new List<SelectListItem>();
                EFTClients.ForEach(s => ValueEFTClients.Add(new SelectListItem
                {
                    Text = s.Name,
                    Value = s.Id.ToString()
                }));
            }
        }
        #endregion
    }
}
