// Stand-in for the soft-mask asset's material replacer interface (namespace Maskable), which the
// project's MaterialReplacerChain implements and chains: a replacer offers a masked version of a
// material, or null to decline; lower order is asked first. The asset is not on this machine.
using UnityEngine;

namespace Maskable
{
    public interface IMaterialReplacer
    {
        int order { get; }
        Material Replace(Material material);
    }
}
