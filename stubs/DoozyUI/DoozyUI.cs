// Stand-in for the DoozyUI namespace, written for this build: the panels only import it.
namespace DoozyUI
{
    public static class DoozyUIMarker
    {
    }
}
