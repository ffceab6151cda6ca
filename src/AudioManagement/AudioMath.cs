using UnityEngine;

namespace AudioManagement
{
    /// <summary>
    /// Static helpers for pitch easing, beat positions and conversion between sample counts and
    /// SMPTE-style timecode strings.
    /// </summary>
    public static class AudioMath
    {
        /// <summary>
        /// Eases from start to end instead of moving linearly. Example: start 1, end 3, time 0.5
        /// gives a linear 2, then (2-1)/2=0.5, squared 0.25, times 2 is 0.5, plus 1 returns 1.5.
        /// </summary>
        public static float InterpolatePitch (float start, float end, float time)
        {
            // Time outside 0..1 is pinned, so the linear value never overshoots either endpoint.
            time = Mathf.Clamp01(time);

            // The linear value comes first; each branch below reshapes it by squaring its distance
            // from the smaller magnitude.
            float toReturn = Mathf.Lerp(start, end, time);

            //if both numbers are of the same sign
            if (start > 0 && end > 0 || start < 0 && end < 0)
            {
                // Same-sign inputs are worked on as magnitudes; the sign of the linear value
                // decides whether the offset is negated back.
                start = Mathf.Abs(start);
                end = Mathf.Abs(end);

                //if our start number is bigger than our end number
                if (start > end)
                {
                    //subtract our start number by our end number
                    start -= end;

                    //if our return value is already a negative number
                    if (toReturn < 0)
                        //then make our end number a negative number.
                        end *= -1;
                    //else our end number is positive.

                    //subtract our return value by our end number
                    toReturn -= end;

                    //divide our return value by our start number
                    toReturn /= start;

                    //multiple our return value by the absolute value of our return value
                    toReturn *= Mathf.Abs(toReturn);

                    //multiple our return value by our start value
                    toReturn *= start;

                    //add our return value to our end number
                    toReturn += end;
                }
                //else our end number is bigger than our start number
                else if (end > start)
                {
                    //subtract our end number by our start number
                    end -= start;

                    //if our return value is a negative number
                    if (toReturn < 0)
                        //then make our start number negative
                        start *= -1;
                    //else our start number is positive as well.

                    //subtract our return value by our start number
                    toReturn -= start;

                    //divide our return value by our end value
                    toReturn /= end;

                    //multiple our return value by the absolute value of our return value
                    toReturn *= Mathf.Abs(toReturn);

                    //multiple our return value by our end value
                    toReturn *= end;

                    //add our return value to our start value
                    toReturn += start;
                }
            }
            //else if our start number is bigger than our end number
            else if (start > end)
            {
                //if our return value is bigger than our 0
                if (toReturn > 0)
                {
                    //divide our return value by our start value
                    toReturn /= start;

                    //multiple our return value by our return value
                    toReturn *= toReturn;

                    //multiple our return value by our start number.
                    toReturn *= start;
                }
                //else if our return number is less than zero
                else if (toReturn < 0)
                {
                    //divide our return value by the absolute value of our end number
                    toReturn /= Mathf.Abs(end);

                    //multiple our return value by the absolute value of toReturn.
                    toReturn *= Mathf.Abs(toReturn);

                    //multiple our return value by the absolute value of our end number
                    toReturn *= Mathf.Abs(end);
                }
            }
            //else if our end number is bigger than our start number.
            else if (end > start)
            {
                //if our return value is greater than 0
                if (toReturn > 0)
                {
                    //divide our return value by our end number
                    toReturn /= end;

                    //multiply by our return value
                    toReturn *= toReturn;

                    //multiply by our end value
                    toReturn *= end;
                }
                //else if our return value is less than 0
                else if (toReturn < 0)
                {
                    //divide our return value by our start number
                    toReturn /= Mathf.Abs(start);

                    //multiple our return value by the absolute value of our return value
                    toReturn *= Mathf.Abs(toReturn);

                    //multiply our return value by our start value
                    toReturn *= Mathf.Abs(start);
                }
            }

            //if our return value is NaN
            if (float.IsNaN(toReturn))
                //then set our return value to 0
                //there is some flaw in this equation
                return 0;

            //return our return value, but clamped between -3 and 3
            return Mathf.Clamp(toReturn, -3f, 3f);
        }

        /// <summary>
        /// Computes (60 / BPM) * sampleRate * beatNumber (one beat lasts 60 / BPM seconds) in float,
        /// truncates it to int, then offsets by startingSample.
        /// </summary>
        public static int BeatPosition (int beatNumber, float BPM, int sampleRate = 44100, int startingSample = 0)
        {
            //get our sample from our BPM
            int toReturn = (int)((60 / BPM) * sampleRate * beatNumber);

            //add our starting sample to our position
            toReturn += startingSample;

            //return our Sample
            return toReturn;
        }

        /// <summary>
        /// Output is hh:mm:ss:ff.fff, and the frame keeps its fraction instead of being rounded to
        /// a whole frame. Example: 2712150 samples at 44100 is 61.5 s, giving 00:01:01:12.000.
        /// </summary>
        public static string SampleToSMPTE24(int sample, int sampleRate = 44100)
        {
            //our SMPTE variables
            float hour = 0, minute = 0, second = 0, frame = 0;

            //get our total time in seconds
            float totalTime = (float)sample / sampleRate;

            //if the amount of time is an hour or more
            if (totalTime >= 3600)
            {
                // Whole hours are removed first, so the minutes below stay under 60.
                hour = Mathf.Floor(totalTime / 3600);
                totalTime -= hour * 3600;
            }

            //get the amount of minutes and adjust
            if (totalTime >= 60)
            {
                minute = Mathf.Floor(totalTime / 60);
                totalTime -= minute * 60;
            }

            //and the amount of seconds and adjust
            second = Mathf.Floor(totalTime);
            // Only the fraction of a second is left here, and that fraction becomes the frame
            // count.
            totalTime -= second;

            //our remaining seconds adjusted for a 24fps video format
            frame = totalTime * 24f;

            //return our time
            return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00") + ":" + frame.ToString("00.000");
        }

        /// <summary>
        /// Same layout as the 24 fps version, with 25 frames per second.
        /// </summary>
        public static string SampleToSMPTE25(int sample, int sampleRate = 44100)
        {
            //our SMPTE variables
            float hour = 0, minute = 0, second = 0, frame = 0;

            //get our total time in seconds
            float totalTime = (float)sample / sampleRate;

            //if the amount of time is an hour or more
            if (totalTime >= 3600)
            {
                hour = Mathf.Floor(totalTime / 3600);
                totalTime -= hour * 3600;
            }

            //get the amount of minutes and adjust
            if (totalTime >= 60)
            {
                minute = Mathf.Floor(totalTime / 60);
                totalTime -= minute * 60;
            }

            //and the amount of seconds and adjust
            second = Mathf.Floor(totalTime);
            totalTime -= second;

            //our remaining seconds adjusted for a 25fps video format
            frame = totalTime * 25f;

            //return our time
            return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00") + ":" + frame.ToString("00.000");
        }

        /// <summary>
        /// Same layout as the 24 fps version, with 30 frames per second.
        /// </summary>
        public static string SampleToSMPTE30 (int sample, int sampleRate = 44100)
        {
            //our SMPTE variables
            float hour = 0, minute = 0, second = 0, frame = 0;

            //get our total time in seconds
            float totalTime = (float)sample / sampleRate;

            //if the amount of time is an hour or more
            if (totalTime >= 3600)
            {
                hour = Mathf.Floor(totalTime / 3600);
                totalTime -= hour * 3600;
            }

            //get the amount of minutes and adjust
            if (totalTime >= 60)
            {
                minute = Mathf.Floor(totalTime / 60);
                totalTime -= minute * 60;
            }

            //and the amount of seconds and adjust
            second = Mathf.Floor(totalTime);
            totalTime -= second;

            //our remaining seconds adjusted for a 30fps video format
            frame = totalTime * 30f;

            //return our time
            return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00") + ":" + frame.ToString("00.000");
        }

        /// <summary>
        /// The fraction is scaled by 29.97 directly, and no frame numbers are skipped.
        /// </summary>
        public static string SampleToSMPTE29 (int sample, int sampleRate = 44100)
        {
            //our SMPTE variables
            float hour = 0, minute = 0, second = 0, frame = 0;

            //get our total time in seconds
            float totalTime = (float)sample / sampleRate;

            //if the amount of time is an hour or more
            if (totalTime >= 3600)
            {
                hour = Mathf.Floor(totalTime / 3600);
                totalTime -= hour * 3600;
            }

            //get the amount of minutes and adjust
            if (totalTime >= 60)
            {
                minute = Mathf.Floor(totalTime / 60);
                totalTime -= minute * 60;
            }

            //and the amount of seconds and adjust
            second = Mathf.Floor(totalTime);
            totalTime -= second;

            //our remaining seconds adjusted for a 29.97fps video format
            frame = totalTime * 29.97f;

            //return our time
            return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00") + ":" + frame.ToString("00.000");
        }

        /// <summary>
        /// Inverse of SampleToSMPTE24. Example: 0h 1m 1s 12f is 61.5 s, which gives 2712150 at
        /// 44100; the int cast truncates any partial sample.
        /// </summary>
        public static int SMPTE24ToSample (float h, float m, float s, float f, int sampleRate = 44100)
        {
            //get our seconds
            float seconds = f / 24f + s + (m * 60) + (h * 3600);

            //get our sample based on our seconds
            seconds *= sampleRate;

            //return our sample
            return (int)seconds;
        }

        /// <summary>
        /// Inverse of SampleToSMPTE25, truncating to a whole sample.
        /// </summary>
        public static int SMPTE25ToSample(float h, float m, float s, float f, int sampleRate = 44100)
        {
            //get our seconds
            float seconds = f / 25f + s + (m * 60) + (h * 3600);

            //get our sample based on our seconds
            seconds *= sampleRate;

            //return our sample
            return (int)seconds;
        }

        /// <summary>
        /// Inverse of SampleToSMPTE30, truncating to a whole sample.
        /// </summary>
        public static int SMPTE30ToSample(float h, float m, float s, float f, int sampleRate = 44100)
        {
            //get our seconds
            float seconds = f / 30f + s + (m * 60) + (h * 3600);

            //get our sample based on our seconds
            seconds *= sampleRate;

            //return our sample
            return (int)seconds;
        }

        /// <summary>
        /// Inverse of SampleToSMPTE29, truncating to a whole sample.
        /// </summary>
        public static int SMPTE2997ToSample(float h, float m, float s, float f, int sampleRate = 44100)
        {
            //get our seconds
            float seconds = f / 29.97f + s + (m * 60) + (h * 3600);

            //get our sample based on our seconds
            seconds *= sampleRate;

            //return our sample
            return (int)seconds;
        }
    }
}
