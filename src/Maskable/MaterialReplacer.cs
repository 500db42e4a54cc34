/*
 * Combines several IMaterialReplacer instances into one. The constructor copies them, appends one
 * more and sorts all by ascending order, and Replace returns the first non-null result in that
 * order, or null if none gives one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Maskable
{
    [AttributeUsage(AttributeTargets.Class)]
    public class GlobalMaterialReplacerAttribute : Attribute { }

    public class MaterialReplacerChain : IMaterialReplacer
    {
        private readonly List<IMaterialReplacer> _replacers;

        public MaterialReplacerChain(IEnumerable<IMaterialReplacer> replacers, IMaterialReplacer yetAnother)
        {
            _replacers = replacers.ToList();
            _replacers.Add(yetAnother);
            Initialize();
        }

        public int order { get; private set; }

        public Material Replace(Material material)
        {
            for (int i = 0; i < _replacers.Count; i++)
            {
                var m = _replacers[i].Replace(material);
                if (m != null)
                {
                    return m;
                }
            }

            return null;
        }

        private void Initialize()
        {
            // List.Sort is not stable, so replacers that share an order value may be tried in
            // either relative order.
            _replacers.Sort((a, b) => a.order.CompareTo(b.order));
            order = _replacers[0].order;
        }
    }
}
