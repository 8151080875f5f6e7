// Licence-server stand-in of the example site: it answers every call home with a refusal.
using Microsoft.AspNetCore.Mvc;

namespace Site.Controllers;

public class LicenceServerController : Controller
{
    [HttpPost("licence-server/call-home")]
    public IActionResult CallHome() => StatusCode(403, "No licence for this installation");
}
