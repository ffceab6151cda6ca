using System;
using System.Collections.Generic;
using UnityEngine;

namespace AudioManagement
{
    /// <summary>
    /// Draws a clip's amplitude into a texture, using averages of 110-sample blocks rather than raw
    /// samples.
    /// </summary>
    public class Waveform
    {
        //our main audio clip
        private AudioClip _clip;

        //our start and end samples
        public int startSample, endSample;

        //our height of our texture
        public int height;
        /// <summary>
        /// A change of height rebuilds the block summary. It starts at 0, and a new clip sets it
        /// back to 0, so the first call with a nonzero height always builds it.
        /// </summary>
        private int lastHeight;

        //our width of our texture
        public int width;

        //array containing our samples
        private float[] samples;
        /// <summary>
        /// Each entry is the mean absolute value of 110 raw samples. Channels are interleaved, so
        /// they are mixed together here.
        /// </summary>
        private float[] samplesShort;

        //the amount of samples per point on screen
        private int samplesPerPoint;
        private float samplesPer;
        private int everySoMany;

        //our current max sample of our wave
        private float max;
        private int intMax;

        //our current start and end
        private int start, end;

        //our wave
        public List<int> wave = new List<int>();

        //our clip
        public AudioClip clip
        {
            //getter
            get
            {
                //return our clip
                return _clip;
            }

            //setter
            set
            {
                //sift through our set and
                if (_clip != value && value != null)
                {
                    //set our clip value to our new clip
                    _clip = value;

                    //load our audio data
                    _clip.LoadAudioData();

                    //clear the wave
                    wave.Clear();

                    //set the end sample to our clip
                    endSample = _clip.samples;

                    //set our start sample to 0
                    startSample = 0;

                    //resize our array
                    Array.Resize(ref samples, _clip.samples * _clip.channels);

                    //then, if our audio is loaded into memory
                    if (_clip.loadType == AudioClipLoadType.DecompressOnLoad)
                        //then get all of our sample data
                        _clip.GetData(samples, 0);

                    //reset the max
                    max = 0;

                    //and have the next PopulateWave summarise the new clip
                    lastHeight = 0;
                }
            }
        }

        /// <summary>
        /// Times are in seconds, and an endTime of 0 means the whole clip. clip must be set before
        /// calling, because it is read before the null check.
        /// </summary>
        public Texture PopulateWave(float startTime = 0, float endTime = 0)
        {
            //if our end Time is 0
            if (endTime == 0)
                //then set it to the length of our clip
                endTime = clip.length;

            //get our start and end time as a fraction
            startTime /= clip.length;
            // Both times become fractions of the clip, so they can index the block summary of any
            // length.
            endTime /= clip.length;

            //if our last height is different from our height
            if (lastHeight != height)
            {
                //set our last height to our height
                lastHeight = height;

                //reset max to 0
                max = 0;
                // intMax is the loudest block average scaled to half the height, and it later sets
                // the normalization.
                intMax = 0;

                //resize our shortened samples array
                Array.Resize(ref samplesShort, Mathf.CeilToInt(samples.Length / 110) + 1);

                //create an index for our shorted samples array
                int t = 0;

                //the average
                float average = 0;

                //sift through all of our samples
                for (int i = 0; i < samples.Length;)
                {
                    // Counts the samples actually summed, so a short final block is averaged over
                    // its real size.
                    int samplesAsked = 0;

                    //our average
                    average = 0;

                    //sift through 110 elements on our sample data,
                    for (int x = 0; x < 110 && i < samples.Length; i++, x++) 
                    {
                        //if our sample is greater than our max
                        if (samples[i] > max)
                            //then set our max equal to our sample
                            max = samples[i];

                        //add our sample to our average
                        average += Mathf.Abs(samples[i]);
                        //add to our asked
                        samplesAsked++;
                    }

                    //get our average 
                    average /= samplesAsked;

                    //add our new sample to our shortened samples.
                    samplesShort[t] = average;

                    //if our shortened value is higher than our int max
                    if (intMax < (int)(samplesShort[t] * (height / 2)))
                        //then set our int max to our shortened sample.
                        intMax = (int)(samplesShort[t] * (height / 2));

                    //add to our index
                    t++;
                }
            }

            //get our start based our of clip size
            start = (int)(startTime * samplesShort.Length);
            // Start and end are indexes into the block summary, not raw sample positions.
            end = (int)(endTime * samplesShort.Length);

            //create our wave texture
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            //create our temp highest and lowest values
            int tempHigh = 0;
            int tempMax = 0;

            //our temp acceptable value
            float tempAll = 0;

            //create our pixel array and resize it to our width and height
            Color[] pix = new Color[0];
            // One colour per pixel, width * height in all, filled with the gray background before
            // the wave is drawn.
            Array.Resize(ref pix, height * width);

            //sift through our pixel array
            for (int i = 0; i < pix.Length; i++)
                //and set the default color to gray
                pix[i] = Color.gray;

            //then set our texture pixels to our gray pixels.
            tex.SetPixels(pix);

            //if our source is not null
            if (_clip != null)
            {
                //clear our wave
                wave.Clear();

                // Blocks per point, at least one, so a range with fewer blocks than the width
                // draws one block a point and never takes an empty point.
                samplesPerPoint = Math.Max(1, Mathf.FloorToInt((float)(end - start) / width));
                // The fractional part of blocks-per-column is kept in tenths. Example: 1000 blocks
                // over 300 columns gives 3 per point, and 0.333 becomes everySoMany 3.
                samplesPer = ((float)(end - start) / width) - samplesPerPoint;
                samplesPer *= 10;
                samplesPer = Mathf.Floor(samplesPer);
                // The first everySoMany points of every 10 take one extra block: 3*10+3 = 33
                // blocks per 10 points, close to 33.3.
                everySoMany = (int)samplesPer;

                //create our additional sample
                int additionalSample;

                //our counter until the next reset
                int counter = 10;

                //for our width
                for (int i = start; i < end + 1; i++)
                {
                    //if we need an extra sample for this point
                    if (everySoMany > 0)
                        additionalSample = 1;
                    else
                        additionalSample = 0;

                    //take away one from our running total
                    everySoMany--;

                    //and take away from our counter
                    counter--;

                    //if this is the time to reset
                    if (counter == 0)
                    {
                        //then reset our counter
                        counter = 10;
                        // Every 10 points the extra-block allowance refills, spreading the
                        // remainder evenly.
                        everySoMany = (int)samplesPer;
                    }

                    // The accumulator restarts for each drawn point.
                    tempAll = 0;

                    //get our total
                    for (int t = 0; t < samplesPerPoint + additionalSample; t++)
                    {
                        //if this is within our array
                        if (samplesShort.Length > i)
                        {
                            // Indexes past the end of the summary are skipped, so the last points
                            // average fewer real values.
                            tempAll += Mathf.Abs(samplesShort[i]);

                            //if our curren sample is greater than our temp high
                            if (tempHigh < (int)(samplesShort[i] * (height / 2)))
                                //then set our new temp high accoridnlgy
                                tempHigh = (int)(samplesShort[i] * (height / 2));
                        }

                        //then push up the index
                        i++;
                    }

                    //and push our index down by 1
                    i--;

                    //get our final average
                    tempAll = tempAll / (samplesPerPoint + additionalSample);

                    //add our sample to our wave
                    wave.Add((int)(tempAll * (height / 2)));

                    //if our sample is higher than our temp max
                    if (tempMax < (int)(tempAll * (height / 2)))
                        //then set our temp max to our sample
                        tempMax = (int)(tempAll * (height / 2));
                }

                //get our normalization
                float normalization = max / (tempHigh / (height / 2));

                // height / 2 is integer division. Example: height 200, intMax 50, max 0.8 gives
                // 100, then 0.5, then 1.6.
                normalization = height / 2;
                normalization = intMax / normalization;
                normalization = max / normalization;

                //for our entire wave
                for (int i = 0; i < wave.Count; i++)
                {
                    // A nonzero value draws a vertical bar mirrored about the centre line; a zero
                    // value draws a single centre pixel.
                    if (Mathf.Abs(wave[i]) > 0)
                    {
                        // Scales each point so the loudest block reaches max of the half height.
                        wave[i] = (int)(wave[i] * normalization);

                        //sift through the int range
                        for (int c = Mathf.Abs(wave[i]), s = -1 * Mathf.Abs(wave[i]); c >= s; c--)
                        {
                            //and assign our pixel to green
                            tex.SetPixel(i, (height / 2) + c, Color.green);
                        }
                    }
                    else
                        //assign our pixel y to green
                        tex.SetPixel(i, (height / 2) + wave[i], Color.green);
                }
            }

            //configure our texture
            tex.anisoLevel = 1;
            // Filtering and repeat wrap only affect how the returned texture is sampled when
            // shown.
            tex.filterMode = FilterMode.Bilinear;
            tex.wrapMode = TextureWrapMode.Repeat;

            //apply our texture
            tex.Apply();

            //return our texture
            return tex;
        }
    }
}
