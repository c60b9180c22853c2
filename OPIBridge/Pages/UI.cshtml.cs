/*
 * Drives the main overview page listing sites, EFT clients and workstations. OnGetAsync loads all
 * three plus the service status, attaches each workstation's site and client by id, and narrows
 * the lists when a search string is given. Each add or edit handler only redirects to the matching
 * page. Each delete handler and the activation handler act through a repository, store an alert as
 * JSON in TempData and redirect back here, so the following GET reloads the lists and shows the
 * alert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Newtonsoft.Json;

using OPIBridge.Data;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Threading;

namespace OPIBridge.Pages
{
    public class UIModel : PageModel
    {
        private readonly IEFTClientRepository eftClientRepository;
        private readonly ISiteRepository siteRepository;
        private readonly IPointOfSaleRepository pointOfSaleRepository;
        private readonly IMapper mapper;
        private readonly IActivationRepository activationRepository;

        [TempData]
        public string AlertMessageJSON { get; set; }
        /// <summary>
        /// Reads the TempData JSON set by a handler before its redirect, either here or on another
        /// page such as Sites/Create, and deserializes it anew on each read; with no JSON the alert
        /// is null.
        /// </summary>
        public AlertMessageVM AlertMessage { get => AlertMessageJSON != null ? JsonConvert.DeserializeObject<AlertMessageVM>(AlertMessageJSON) : null; }

        public bool ShowMessage { get => AlertMessageJSON != null; }

        public List<EFTClientVM> EFTClients { get; set; }
        public List<EFTClientVM> FilteredEFTClients { get; set; }

        /// <summary>
        /// The three counts read 0 while their lists are still null.
        /// </summary>
        public int EFTClientCount { get => this.EFTClients?.Count ?? 0; }

        public List<PointOfSaleVM> PointOfSales { get; set; }

        public int PointOfSaleCount { get => this.PointOfSales?.Count ?? 0; }

        [BindProperty]
        public List<SiteVM> Sites { get; set; }

        public int SiteCount { get => this.Sites?.Count ?? 0; }

        [BindProperty]
        public string CurrentFilter { get; set; } // Search field 

        /// <summary>
        /// Stays NotSet until OnGetAsync asks the activation repository.
        /// </summary>
        public ServiceStatus Status { get; set; } = ServiceStatus.NotSet;


        public UIModel(IEFTClientRepository eftClientRepository, ISiteRepository siteRepository, IPointOfSaleRepository pointOfSaleRepository, IMapper mapper, IActivationRepository activationRepository)
        {
            this.eftClientRepository = eftClientRepository;
            this.siteRepository = siteRepository;
            this.pointOfSaleRepository = pointOfSaleRepository;
            this.mapper = mapper;
            this.activationRepository = activationRepository;
            this.FilteredEFTClients = new List<EFTClientVM>();
        }

        public async Task OnGetAsync(string searchString)
        {
            // Echoes the search back so the field keeps its text after the GET.
            CurrentFilter = searchString;
            Status = await activationRepository.GetServiceStatus();
            var tempSites = mapper.Map<List<SiteVM>>(await siteRepository.GetSitesAsync());
            var tempEFTClients = mapper.Map<List<EFTClientVM>>(await eftClientRepository.GetEFTClientsAsync());
            var tempPOS = mapper.Map<List<PointOfSaleVM>>(await pointOfSaleRepository.GetPointOfSalesAsync());

            // Links are set on every workstation, searched or not, with null where no site or
            // client has the matching id.
            foreach (var p in tempPOS)
            {
                p.Site = tempSites.FirstOrDefault(s => p.SiteId == s.Id);
                p.EFTClient = tempEFTClients.FirstOrDefault(c => p.EFTClientId == c.Id);
            }
            // With a search, sites and clients are queried again through the repositories' search
            // methods. Workstations are filtered in memory, ignoring case, on their own name or on
            // their site or client display name.
            if (!string.IsNullOrEmpty(searchString))
            {
                Sites = mapper.Map<List<SiteVM>>(await siteRepository.SearchSitesAsync(searchString));
                EFTClients = mapper.Map<List<EFTClientVM>>(await eftClientRepository.SearchEFTClientsAsync(searchString));
                PointOfSales = tempPOS.FindAll(p => (p.Name.Contains(searchString, System.StringComparison.OrdinalIgnoreCase) || p.SiteDisplayName.Contains(searchString, System.StringComparison.OrdinalIgnoreCase)) || p.EFTClientDisplayName.Contains(searchString, System.StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                Sites = tempSites;
                EFTClients = tempEFTClients;
                PointOfSales = tempPOS;
            }
        }

        #region EFT-Client actions

        public RedirectToPageResult OnPostEFTClientAddAsync()
        {
            // Add handlers redirect without touching any repository.
            return RedirectToPage("/EFTClients/Create");
        }

        public async Task<IActionResult> OnPostEFTClientDeleteAsync(int id)
        {
            // Delete handlers report success once the repository call returns without throwing;
            // RedirectToPage with no name returns to this page through a GET.
            await eftClientRepository.DeleteEFTClientAsync(id);
            var alert = new AlertMessageVM
            {
                Type = AlertMessageType.Success,
                Message = "EFT-Client deleted"
            };
            AlertMessageJSON = JsonConvert.SerializeObject(alert);
            return RedirectToPage();
        }

        public IActionResult OnPostEFTClientEditAsync(int id)
        {
            // The id goes on as a route value, so the edit page receives the record to load.
            return RedirectToPage("/EFTClients/Edit", new { id });
        }

        #endregion

        #region POS actions

        public IActionResult OnPostPointOfSaleAddAsync()
        {
            return RedirectToPage("/PointOfSales/Create");
        }

        public async Task<IActionResult> OnPostPointOfSaleDeleteAsync(int id)
        {
            await pointOfSaleRepository.DeletePointOfSaleAsync(id);
            var alert = new AlertMessageVM
            {
                Type =  AlertMessageType.Success,
                Message = "Workstation deleted"
            };
            AlertMessageJSON = JsonConvert.SerializeObject(alert);
            return RedirectToPage();
        }

        public IActionResult OnPostPointOfSaleEditAsync(int id)
        {
            return RedirectToPage("/PointOfSales/Edit", new { id });
        }

        #endregion

        #region Site actions

        public IActionResult OnPostSiteAddAsync()
        {
            return RedirectToPage("/Sites/Create");
        }

        public async Task<IActionResult> OnPostSiteDeleteAsync(int id)
        {
            await siteRepository.DeleteSiteAsync(id);
            var alert = new AlertMessageVM
            {
                Type = AlertMessageType.Success,
                Message = "Site deleted"
            };
            AlertMessageJSON = JsonConvert.SerializeObject(alert);
            return RedirectToPage();
        }

        public IActionResult OnPostSiteEditAsync(int id)
        {
            return RedirectToPage("/Sites/Edit", new { id });
        }
        #endregion

        #region Server actions
        public async Task<IActionResult> OnPostActivateServerAsync()
        {
            // Runs the repository's send with no cancellation, then reads the status again; only
            // Active gives the success alert, and any other status gives the failure alert.
            await activationRepository.SendTransactions(CancellationToken.None);
            var status = await activationRepository.GetServiceStatus();
            var alert = new AlertMessageVM
            {
                Type = status == ServiceStatus.Active ? AlertMessageType.Success : AlertMessageType.Danger,
                Message = status == ServiceStatus.Active ? "Service activated" : "Failed to activate service"
            };
            AlertMessageJSON = JsonConvert.SerializeObject(alert);
            return RedirectToPage();
        }

        #endregion

    }
}
