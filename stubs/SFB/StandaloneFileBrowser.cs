// Stand-in for the Standalone File Browser plug-in (namespace SFB). The project only names the
// namespace (`using SFB;`) and calls none of its dialogs, so the class has no members.
namespace SFB
{
    public static class StandaloneFileBrowser { }
}
