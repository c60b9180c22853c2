/*
 * Adds a workstation (point of sale) record tied to a site and an EFT client. OnGet only builds
 * the site and EFT client dropdown lists for an empty form. OnPostAsync checks model state, saves
 * through the repository's AddUpdatePointOfSaleAsync and, on success, puts a serialized alert in
 * TempData before redirecting to /UI so the message outlives the redirect. On failure the alert
 * goes into AlertMessage for the same-request render, and the dropdowns are rebuilt because they
 * are not posted back with the form.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.RazorPages;
using OPIBridge.Data.Interface;
using OPIBridge.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;
using OPIBridge.Model;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace OPIBridge.Pages.PointOfSales
{
    /// <summary>
    /// Razor page for adding a workstation linked to a site and an EFT client. OnGet fills the
    /// dropdown lists for the empty form; a failed post fills them again before re-rendering.
    /// </summary>
    public class CreateModel : PageModel
    {
        private readonly IPointOfSaleRepository PointOfSaleRepository;

        private readonly ISiteRepository SiteRepository;

        private readonly IEFTClientRepository EFTClientRepository;


        /// <summary>
        /// Kept in TempData so it is still readable on the /UI request after a redirect; this page
        /// never reads it back itself.
        /// </summary>
        [TempData]
        public string AlertMessageJSON { get; set; }
        /// <summary>
        /// Set only on a failed post and shown on that same render; ShowMessage is true only while
        /// this is non-null, so a TempData message does not affect it.
        /// </summary>
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage => AlertMessage != null;

        /// <summary>
        /// Filled from the posted form on POST only, as BindProperty does not bind on GET by
        /// default.
        /// </summary>
        [BindProperty]
        public PointOfSale PointOfSale { get; set; }
        /// <summary>
        /// Not bound, so both lists start null on every request until SetSites and SetEFTClients
        /// fill them.
        /// </summary>
        public List<SelectListItem> ValueSites { get; set; }
        public List<SelectListItem> ValueEFTClients { get; set; }

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="PointOfSaleRepository"></param>
        /// <param name="SiteRepository"></param>
        /// <param name="EFTClientRepository"></param>
        public CreateModel(IPointOfSaleRepository PointOfSaleRepository, ISiteRepository SiteRepository, IEFTClientRepository EFTClientRepository)
        {
            this.PointOfSaleRepository = PointOfSaleRepository;
            this.SiteRepository = SiteRepository;
            this.EFTClientRepository = EFTClientRepository;
        }


        /// <summary>
        /// OnGet
        /// </summary>
        public void OnGet()
        {
            SetSites();
            SetEFTClients();
        }

        public async Task<IActionResult> OnPostAsync()
        {
            // Invalid input re-renders the form with the posted values and writes nothing; the
            // lists must be rebuilt or the dropdowns would be empty.
            if (!ModelState.IsValid)
            {
                SetSites();
                SetEFTClients();

                return Page();
            }

            AlertMessageVM alert;

            try
            {
                // Create a new Workstation
                await this.PointOfSaleRepository.AddUpdatePointOfSaleAsync(PointOfSale);

                // For Name "Till 1" and WorkstationNumber 5 the text reads: Workstation "Till 1"
                // (number: 5) was added.
                alert = new AlertMessageVM
                {
                    Type = AlertMessageType.Success,
                    Message = "Workstation \"" + PointOfSale.Name + "\" (number: " + PointOfSale.WorkstationNumber + ") was added"
                };

                AlertMessageJSON = JsonConvert.SerializeObject(alert);
                return RedirectToPage("/UI");
            }
            catch (Exception ex)
            {
                // A SQLite error whose message mentions the column PointOfSale.WorkstationNumber
                // is reported as a duplicate number; any other SQLite error passes its raw message
                // through, and non-SQLite errors get a generic prefix.
                if (ex is SQLiteException)
                {
                    if (ex.Message.Contains("PointOfSale.WorkstationNumber"))
                    {
                        AlertMessage = new AlertMessageVM
                        {
                            Type = AlertMessageType.Danger,
                            Message = "Workstation number " + PointOfSale.WorkstationNumber + " already exists"
                        };
                    }
                    else
                    {
                        AlertMessage = new AlertMessageVM
                        {
                            Type = AlertMessageType.Danger,
                            Message = "Database operation exception on create Workstation: " + ex.Message,
                        };
                    }
                }
                else
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Exception on create Workstation: " + ex.Message
                    };
                }

                // The post request starts with null lists, so they are rebuilt before the form is
                // re-rendered with the error.
                SetSites();
                SetEFTClients();

                return Page();
            }
        }

        #region Private methods

        /// <summary>
        /// Set the sites to the standard format of the Model
        /// </summary>
        private void SetSites()
        {
            // Queries only when ValueSites is null or empty and waits on the task with .Result. If
            // the task or its result is null, or there are no sites, ValueSites is left as it was.
            // Two sites, Id 3 "North" and Id 7 "South", give items with Text "North", Value "3"
            // and Text "South", Value "7".
            List<Site> Sites = new List<Site>();

            if (this.ValueSites == null || this.ValueSites.Count() == 0)
            {
                Sites = this.SiteRepository.GetSitesAsync()?.Result?.ToList();
            }

            if (Sites !=null && Sites.Count() > 0)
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
            // Same pattern as SetSites for EFT clients: one blocking fetch when the list is empty,
            // and an item per client with the Id as text in Value.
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
