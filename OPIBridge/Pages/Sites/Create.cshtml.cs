/*
 * Handles the form post that adds a site. A valid bound Site is saved through the repository, and
 * success is reported on the UI page by passing a serialized alert through TempData. Any failure
 * re-renders this form with an alert set directly on the model.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using OPIBridge.Data.Interface;
using OPIBridge.Model;
using System.Data.SQLite;
using Newtonsoft.Json;

namespace OPIBridge.Pages.Sites
{
    public class CreateModel : PageModel
    {
        private readonly ISiteRepository SiteRepository;

        /// <summary>
        /// The TempData key follows the property name, so it matches UIModel's AlertMessageJSON,
        /// which deserializes this value after the redirect.
        /// </summary>
        [TempData]
        public string AlertMessageJSON { get; set; }
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage { get => AlertMessage != null; }

        public CreateModel(ISiteRepository SiteRepository)
        {
            this.SiteRepository = SiteRepository;
        }

        [BindProperty]
        public Site Site{get; set;}
        public async Task<IActionResult> OnPostAsync()
        {
            if (!ModelState.IsValid)
            {
                return Page();
            }

            try
            {
                Site = await SiteRepository.AddUpdateSiteAsync(Site);
                // Only a returned site with a positive id counts as saved; a null result or an id
                // of zero or less falls through to the generic failure alert.
                if (Site != null && Site.Id > 0)
                {
                    var alert = new AlertMessageVM 
                    { 
                        Type = AlertMessageType.Success,
                        Message = string.Format("Site \"{0}\" (id: {1}) was added", Site.Name, Site.Id)
                    };
                    AlertMessageJSON = JsonConvert.SerializeObject(alert);
                    return RedirectToPage("/UI");
                }
                AlertMessage = new AlertMessageVM 
                { 
                    Type = AlertMessageType.Danger,
                    Message = "Failed to create Site"
                };
            }
            catch (Exception ex)
            {
                if ( ex is SQLiteException)
                {
                    // A SQLite error whose message contains this text is reported as a duplicate
                    // name. Site still holds the bound form input here because the awaited save
                    // threw before its result was assigned.
                    if (ex.Message.Contains("Name already exists"))
                    {
                        AlertMessage = new AlertMessageVM 
                        { 
                            Type = AlertMessageType.Danger,
                            Message = "Site \"" + Site.Name + "\" already exist"
                        };
                    }
                    else
                    {
                        AlertMessage = new AlertMessageVM 
                        { 
                            Type = AlertMessageType.Danger,
                            Message = "Database operation exception on create Site: " + ex.Message
                        };
                    }
                }
                else
                {
                    AlertMessage = new AlertMessageVM 
                    { 
                        Type = AlertMessageType.Danger,
                        Message = "Exception on create Site: " + ex.Message
                    };
                }
            }
            return Page();
        }
    }
}
