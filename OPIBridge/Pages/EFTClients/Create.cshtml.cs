/*
 * Adds an EFT-Client from the bound form through IEFTClientRepository.AddUpdateEFTClientAsync. A
 * returned client with a positive Id sends its success alert as JSON in TempData and redirects to
 * /UI. Any other result, or an exception, sets AlertMessage and renders this page again, so that
 * alert shows only here. An invalid form renders again without any alert.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Data.SQLite;
using Newtonsoft.Json;

namespace OPIBridge.Pages.EFTClients
{
    /// <summary>
    /// Razor page for adding an EFT-Client; a successful save redirects to /UI with the alert in
    /// TempData, a failed one shows the form again with the alert.
    /// </summary>
    public class CreateModel : PageModel
    {
        private readonly IEFTClientRepository EFTClientRepository;

        /// <summary>
        /// Kept as a JSON string because TempData holds simple values; it outlives the redirect and
        /// is read on the next request.
        /// </summary>
        [TempData]
        public string AlertMessageJSON { get; set; }
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage { get => AlertMessage != null; }

        public CreateModel(IEFTClientRepository EFTClientRepository)
        {
            this.EFTClientRepository = EFTClientRepository;
        }

        [BindProperty]
        public EFTClient EFTClient { get; set; }
        public async Task<IActionResult> OnPostAsync()
        {
            // Validation errors render the form again with no alert, and the repository is never
            // called.
            if (!ModelState.IsValid)
            {
                return Page();
            }

            try
            {
                EFTClient = await EFTClientRepository.AddUpdateEFTClientAsync(EFTClient);
                // A null result or an Id of 0 or less counts as a failed create and keeps the user
                // on this page.
                if (EFTClient != null && EFTClient.Id > 0)
                {
                    var alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Success,
                        Message = string.Format("EFT-Client \"{0}\" (id: {1}) was added", EFTClient.Name, EFTClient.Id)
                    };
                    AlertMessageJSON = JsonConvert.SerializeObject(alert);
                    return RedirectToPage("/UI");
                }
                AlertMessage = new AlertMessageVM
                {
                    Type = AlertMessageType.Danger,
                    Message = "Failed to create EFT-Client"
                };
            }
            catch (Exception ex)
            {
                // SQLite errors get their own message prefix, so the alert separates database
                // failures from other exceptions.
                if (ex is SQLiteException)
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Database operation exception on create EFT-Client: " + ex.Message
                    };
                }
                else
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Exception on create EFT-Client: " + ex.Message
                    };
                }
            }
            return Page();
        }
    }
}
