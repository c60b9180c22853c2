/*
 * Loads one EFT-Client into the form by id and saves the edited one through
 * IEFTClientRepository.AddUpdateEFTClientAsync. Alerts meant for the next request travel as JSON
 * in AlertMessageJSON (TempData) and always come with a redirect to /UI. AlertMessage is used only
 * when this page renders again. GET redirects when the client is missing, has an Id of 0 or less,
 * or loading throws. POST redirects after a save that returns, and renders again on invalid input
 * or an exception.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using OPIBridge.Data.Interface;
using System.Data.SQLite;
using OPIBridge.Model;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace OPIBridge.Pages.EFTClients
{
    /// <summary>
    /// Razor page for editing an EFT-Client; every outcome except a validation failure or a failed
    /// save ends in a redirect to /UI carrying an alert.
    /// </summary>
    public class EditModel : PageModel
    {
        private readonly IEFTClientRepository EFTClientRepository;

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="EFTClientRepository"></param>
        public EditModel(IEFTClientRepository EFTClientRepository)
        {
            this.EFTClientRepository = EFTClientRepository;
        }

        [BindProperty]
        public EFTClient EFTClient { get; set; }

        /// <summary>
        /// Carries the alert through the redirect to /UI.
        /// </summary>
        [TempData]
        public string AlertMessageJSON { get; set; }
        /// <summary>
        /// Set only when this page is re-rendered after a failed save.
        /// </summary>
        public AlertMessageVM AlertMessage { get; set; }
        /// <summary>
        /// True only on a POST whose save threw, since only the catch in OnPostAsync sets
        /// AlertMessage.
        /// </summary>
        public bool ShowMessage => AlertMessage != null;

        /// <summary>
        /// OnGet
        /// </summary>
        /// <param name="id">The id of the EFT-Client</param>
        /// <returns></returns>
        public async Task<IActionResult> OnGetAsync(int id)
        {
            // Stays null on the path that renders the form; it is set only on the two redirect
            // paths.
            AlertMessageVM alert = null;

            try
            {
                EFTClient = await this.EFTClientRepository.GetEFTClientAsync(id);

                // Check the result
                if (EFTClient == null || EFTClient.Id <= 0)
                {
                    // For example, id=7 with no matching client gives the warning "EFT-Client with
                    // id=7 not found" after the redirect.
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Warning,
                        Message = string.Format("EFT-Client with id={0} not found", id)
                    };

                    AlertMessageJSON = JsonConvert.SerializeObject(alert);
                    return RedirectToPage("/UI");
                }
            }
            catch (Exception ex)
            {
                // Both branches redirect, so a load failure never shows the edit form; only the
                // message prefix differs for SQLite errors.
                if (ex is SQLiteException)
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Database operation exception on get EFT-Client (id={0}): {1}", id, ex.Message)
                    };
                else
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Exception on get EFT-Client (id={0}): {1}", id, ex.Message)
                    };

                AlertMessageJSON = JsonConvert.SerializeObject(alert);
                return RedirectToPage("/UI");
            }

            // The client was found, so the form renders bound to the loaded EFTClient.
            return Page();
        }

        /// <summary>
        /// OnPostAsync
        /// </summary>
        /// <returns></returns>
        public async Task<IActionResult> OnPostAsync()
        {
            // Invalid input renders again with no alert and no save.
            if (!ModelState.IsValid)
            {
                return Page();
            }

            AlertMessageVM alert;

            try
            {
                // Update the EFT-Client
                EFTClient = await this.EFTClientRepository.AddUpdateEFTClientAsync(EFTClient);

                // The message uses the returned client, so it shows the stored Name and Id rather
                // than the posted ones.
                alert = new AlertMessageVM
                {
                    Type = AlertMessageType.Success,
                    Message = string.Format("EFT-Client \"{0}\" (id: {1}) was updated", EFTClient.Name, EFTClient.Id)
                };

                AlertMessageJSON = JsonConvert.SerializeObject(alert);
                return RedirectToPage("/UI");
            }
            catch (Exception ex)
            {
                // Unlike GET, a failed save stays on this page. When the save call throws, the
                // assignment never ran, so EFTClient still holds the posted values and the form
                // shows them again.
                if (ex is SQLiteException)
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Database operation exception on update EFT-Client: " + ex.Message,
                    };
                }
                else
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Exception on update EFT-Client: " + ex.Message
                    };
                }

                return Page();
            }
        }
    }
}
