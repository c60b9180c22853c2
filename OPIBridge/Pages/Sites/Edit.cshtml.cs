/*
 * Edits a single site. OnGetAsync loads it by id; a missing record or any lookup error puts a
 * serialized alert in TempData and redirects to /UI. OnPostAsync validates the posted site and
 * saves it with AddUpdateSiteAsync. On success it redirects to /UI with a success alert built from
 * the returned site. On an exception it sets AlertMessage and re-renders the form with the posted
 * values.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using OPIBridge.Data.Interface;
using OPIBridge.Data;
using System.Data.SQLite;
using OPIBridge.Model;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace OPIBridge.Pages.Sites
{
    public class EditModel : PageModel
    {
        private readonly ISiteRepository SiteRepository;

        /// <summary>
        /// Class Constructor
        /// </summary>
        /// <param name="SiteRepository"></param>
        public EditModel(ISiteRepository SiteRepository)
        {
            this.SiteRepository = SiteRepository;
        }

        /// <summary>
        /// Bound from the form on POST only; OnGetAsync assigns it from the repository to prefill
        /// the form.
        /// </summary>
        [BindProperty]
        public Site Site { get; set; }


        /// <summary>
        /// Survives the redirect to /UI; AlertMessage is only for re-rendering this page in the
        /// same request.
        /// </summary>
        [TempData]
        public string AlertMessageJSON { get; set; }
        public AlertMessageVM AlertMessage { get; set; }
        public bool ShowMessage => AlertMessage != null;

        /// <summary>
        /// OnGet
        /// </summary>
        /// <param name="id">The id of the Site</param>
        /// <returns></returns>
        public async Task<IActionResult> OnGetAsync(int id)
        {
            AlertMessageVM alert = null;

            try
            {
                // A null result and a site with Id 0 or below are both handled as not found just
                // below.
                Site = await this.SiteRepository.GetSiteAsync(id);

                // Check the result
                if (Site == null || Site.Id <= 0)
                {
                    // A missing site is reported as a Warning, while the exceptions caught below
                    // are reported as Danger. For id=4 the text reads: Site with id=4 not found.
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Warning,
                        Message = string.Format("Site with id={0} not found", id)
                    };

                    AlertMessageJSON = JsonConvert.SerializeObject(alert);
                    return RedirectToPage("/UI");
                }
            }
            catch (Exception ex)
            {
                // SQLite errors get a database-specific prefix; every other exception gets a
                // generic one. Both include the id and the exception message.
                if (ex is SQLiteException)
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Database operation exception on get Site (id={0}): {1}", id, ex.Message)
                    };
                else
                    alert = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = string.Format("Exception on get Site (id={0}): {1}", id, ex.Message)
                    };

                // Every failure path leaves the page, so the edit form is shown only with a loaded
                // site.
                AlertMessageJSON = JsonConvert.SerializeObject(alert);
                return RedirectToPage("/UI");
            }

            return Page();
        }

        /// <summary>
        /// OnPostAsync
        /// </summary>
        /// <returns></returns>
        public async Task<IActionResult> OnPostAsync()
        {
            // Invalid input re-renders the form with the posted values and skips the save; there
            // are no lists to rebuild here.
            if (!ModelState.IsValid)
            {
                return Page();
            }

            AlertMessageVM alert;

            try
            {
                // Update the site
                Site = await this.SiteRepository.AddUpdateSiteAsync(Site);

                // This is called to update the site in UI
                alert = new AlertMessageVM
                {
                    Type = AlertMessageType.Success,
                    Message = string.Format("Site \"{0}\" (id: {1}) was updated", Site.Name, Site.Id)
                };

                // The message uses the site returned by the repository. For Name "Main" and Id 4
                // it reads: Site "Main" (id: 4) was updated.
                AlertMessageJSON = JsonConvert.SerializeObject(alert);
                return RedirectToPage("/UI");
            }
            catch (Exception ex)
            {

                // A SQLite message containing "Name already exists" is reported as a duplicate
                // site name. Other SQLite errors show their raw message, and non-SQLite errors get
                // a generic prefix.
                if (ex is SQLiteException)
                {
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
                            Message = "Database operation exception on update Site: " + ex.Message,
                        };
                    }
                }
                else
                {
                    AlertMessage = new AlertMessageVM
                    {
                        Type = AlertMessageType.Danger,
                        Message = "Exception on update Site: " + ex.Message
                    };
                }

                // Site still holds the posted values, because the assignment from the save never
                // happened when it threw, so the user sees their input with the alert.
                return Page();
            }
        }
    }
}
