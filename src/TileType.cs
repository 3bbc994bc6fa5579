using System;
using System.Drawing;

namespace PoRoBa
{
    /// <summary>
    /// Holds the properties of one kind of map tile, with a list of transitions. Each transition
    /// names another tile type and carries byte gradients. getTransitionOver searches that list by
    /// the other type's name. The constructor wraps the single Color it is given in a GAPIcolor.
    /// </summary>
    public class TileType
    {
        public String name;
        public Int16 trespassCost;
        public Int16 effectModifier;
        public Int16 attackPointModifier;
        public GAPIcolor color;
        public Transition[] transitions;

        public TileType(String name, Int16 trespassCost, Int16 effectModifier,
                        Int16 attackPointModifier, Color color, Transition[] transitions)
        {
            this.name = name;
            this.trespassCost = trespassCost;
            this.effectModifier = effectModifier;
            this.attackPointModifier = attackPointModifier;
            this.color=new GAPIcolor(new Color[]{color});
            this.transitions = transitions;
        }

        public string getDescription()
        {
            return name+"\ntrespass-cost: "+trespassCost+"\nattack-change: "+attackPointModifier+
                    "\neffect-change: "+effectModifier+"\ncolor: "+color.ToString();
        }

        /// <summary>
        /// Matches by exact name string, not by object identity. When several transitions name the
        /// same type, the first one in the array wins; it returns null when none match.
        /// </summary>
        public Transition getTransitionOver(TileType over)
        {
            Transition ret=null;

            for (int trans = 0; trans < transitions.Length; trans++)
            {
                if (transitions[trans].OverlapsOver == over.name)
                {
                    ret = transitions[trans];
                    break;
                }
            }

            return ret;
        }

        public class Transition
        {
            private String overlapsOver;
            /// <summary>
            /// The property returns this same array reference, so changes a caller makes to the
            /// grids show up in the transition.
            /// </summary>
            private byte[][,] overlapGradients;

            public String OverlapsOver
            {
                get { return overlapsOver; }
            }

            public byte[][,] OverlapGradients
            {
                get { return overlapGradients; }
            }

            public Transition(String overlapsOver, byte[][,] overlapGradients)
            {
                this.overlapsOver = overlapsOver;
                this.overlapGradients = overlapGradients;
            }
        }
    }
}
