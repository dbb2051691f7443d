/*
 * Holds a levels adjustment: input black, gray and white points, output black and white, and the
 * number of levels they range over. The single-number constructor builds a full-range default.
 * ClipToMaxLevels pulls values down so they fit that range.
 */
using System;

namespace BrataLix.CommonTypes
{
    public class LevelValues
	{
		/// <summary>
		/// Every value is zero, so MaxLevels stays 0 until it is set.
		/// </summary>
		public LevelValues() 
		{
			inputBlack = 0;
			inputGray = 0;
			inputWhite = 0; 
			outputBlack = 0;
			outputWhite = 0;
			maxLevels = 0; 
		}

		public LevelValues(int max)
		{
            inputBlack = 0;
            // For max = 256, gray becomes 127, while input white and output white become 255,
            // spanning the whole range.
            inputGray = (max-1) / 2;
	        inputWhite = max-1; 
			outputBlack = 0;
		    outputWhite = max-1;
			maxLevels = max; 
		}


		public LevelValues(int inputBlack, int inputGray, int inputWhite, int outputBlack, int outputWhite, int maxLevels)
		{
			this.inputBlack = inputBlack;
			this.inputGray = inputGray;
			this.inputWhite = inputWhite; 
			this.outputBlack = outputBlack;
			this.outputWhite = outputWhite;
			this.maxLevels = maxLevels; 
		}

        /// <summary>
        /// Field-by-field copy; throws if other is null.
        /// </summary>
        public LevelValues(LevelValues other)
        {
            inputBlack  = other.InputBlack;
            inputGray   = other.InputGray;
            inputWhite  = other.InputWhite; 
            outputBlack = other.OutputBlack;
            outputWhite = other.OutputWhite;
            maxLevels = other.MaxLevels; 
        }

		/// <summary>
		/// Compares only the five level points and ignores MaxLevels, so tables of different sizes
		/// with equal points count as equal. A null argument gives false.
		/// </summary>
		public bool LevelsEqual(LevelValues levels)
		{
            if (levels == null)
            {
                return false;
            }

            if ((inputBlack == levels.inputBlack) &&
                (inputGray  == levels.inputGray) &&
                (inputWhite == levels.InputWhite) &&
                (outputBlack == levels.OutputBlack) &&
                (outputWhite == levels.outputWhite))
            {
                return true;
            }
            return false;
        }

		public void ClipToMaxLevels()
		{
			// Only upper bounds are enforced. Output and input white are capped at maxLevels-1,
			// while input black and gray are capped at maxLevels-2, e.g. with 256 levels a gray of
			// 300 becomes 254. Output black and all lower bounds are left unchanged.
			outputWhite = Math.Min(maxLevels-1, outputWhite); 
			inputBlack = Math.Min(inputBlack, maxLevels-2);
			inputGray =	Math.Min(inputGray, maxLevels-2);
			inputWhite = Math.Min(inputWhite, maxLevels-1); 
		}


        public int InputBlack
        {
            get
            {
                return inputBlack;
            }
            set
            {
                inputBlack = value;
            }
        }


        public int InputGray
        { 
            get
            {
                return inputGray;
            }
            set
            {
                inputGray = value;
            }
        }


        public int InputWhite
        {
            get
            {
                return inputWhite;
            }
            set
            {
                inputWhite = value;
            }
        }


        public int OutputBlack
        {
            get
            {
                return outputBlack;
            }
            set
            {
                outputBlack = value;
            }
        }



        public int OutputWhite
        {
            get
            {
                return outputWhite;
            }
            set
            {
                outputWhite = value;
            }
        }


        public int MaxLevels
        {
            get
            {
                return maxLevels;
            }
            set
            {
                maxLevels = value;
            }
        }


        int inputBlack;
        int inputGray;
        int inputWhite; 
        int outputBlack;
        int outputWhite;
        int maxLevels;     
    }
}
