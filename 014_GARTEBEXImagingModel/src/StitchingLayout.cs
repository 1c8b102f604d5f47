/*
 * Describes a stitched output as block rows and columns, pixel and block sizes, a plane index and
 * a list of inactive blocks, and deep-copies all of these from another layout.
 */
using System;

namespace GARTEBEX.Imaging.Model
{
    public class StitchingLayout
    {
        public StitchingLayout()
        {
        }

        public StitchingLayout(StitchingLayout other)
        {
            DeepCloneMembers(other);
        }

        public int PlaneIndex { get; set; }

        public int BlockRows { get; set; }

        public int BlockColumns { get; set; }

        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public int BlockWidth { get; set; }

        public int BlockHeight { get; set; }

        public int[] InactiveBlocks { get; set; }

        private void DeepCloneMembers(StitchingLayout other)
        {
            if (other == null) return;

            PlaneIndex = other.PlaneIndex;

            BlockRows = other.BlockRows;
            BlockColumns = other.BlockColumns;
            PixelWidth = other.PixelWidth;
            PixelHeight = other.PixelHeight;
            BlockWidth = other.BlockWidth;
            BlockHeight = other.BlockHeight;

            // InactiveBlocks is copied into a new array of the same length, so later edits to
            // either layout do not affect the other. A null source leaves it null.
            if (other.InactiveBlocks != null)
            {
                InactiveBlocks = new int[other.InactiveBlocks.Length];
                Array.Copy(other.InactiveBlocks, InactiveBlocks, InactiveBlocks.Length);
            }
        }
    }
}
