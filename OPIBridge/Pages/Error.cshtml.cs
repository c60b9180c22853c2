using System.Diagnostics;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace OPIBridge.Pages
{
    /// <summary>
    /// Page shown by UseExceptionHandler("/Error") outside Development. The handler re-executes
    /// the failed request here with its own method, so it has no handler methods: a failed POST
    /// arrives as a POST without a valid antiforgery token and still renders.
    /// </summary>
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    [IgnoreAntiforgeryToken]
    public class ErrorModel : PageModel
    {
        public string RequestId { get => Activity.Current?.Id ?? HttpContext.TraceIdentifier; }
    }
}
