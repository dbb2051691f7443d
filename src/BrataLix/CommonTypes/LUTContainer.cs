/*
 * Pairs a lookup table of integers with the LevelValues that describe it. The sizing constructors
 * start the table as the identity mapping, where entry i holds i, with one entry per level. Every
 * non-default constructor builds its own LevelValues copy instead of sharing the caller's.
 */
using System;

namespace BrataLix.CommonTypes
{
    public class LUTContainer
    {

	    /// <summary>
	    /// Leaves lut and levelValues null, so LutSize throws until LUT is set.
	    /// </summary>
	    public LUTContainer() { }

		public LUTContainer(int maxLevels)
		{
            lut = new int[maxLevels];
            for (int i = 0; i < maxLevels; i++)
                lut[i] = i; 
            levelValues = new LevelValues(maxLevels);
		}

        public LUTContainer(LevelValues levels)
        {
            lut = new int[levels.MaxLevels];
            for (int i = 0; i < levels.MaxLevels; i++)
                lut[i] = i;
            levelValues = new LevelValues(levels); 
        }

		public LUTContainer(LUTContainer other)
		{
            LevelValues lv = other.LevelValues; 
            lut = new int[lv.MaxLevels];
            // Copies lut.Length entries, which is other's MaxLevels, so the source table must be
            // at least that long or Array.Copy throws.
            Array.Copy(other.LUT, lut, lut.Length);
			levelValues = new LevelValues(lv);
		}

        public int[] LUT
        {
            get
            {
                return lut;
            }
            set
            {
                // Stores the given array itself, and its length need not match
                // LevelValues.MaxLevels.
                lut = value;
            }
        }


        public int LutSize
        {
          get
          {
              return lut.Length; 
          }
        }



        public LevelValues LevelValues
        {
            get
            {
                return levelValues;
            }
            set
            {
                levelValues = value;
            }
        }


        private int[] lut = null;
        private LevelValues levelValues;
        
    }
}
