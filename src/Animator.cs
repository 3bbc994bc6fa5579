/*
 * Runs one background loop that repeatedly calls update on registered IAnimatable objects, grouped
 * by how many passes they wait between updates, then polls input and sleeps. Callers register with
 * animateMe and unregister with stopMyAnimation, choosing a delay index from 0 to 4; the loop and
 * these methods share the lists under one lock on the Animator type. startAnimator must run before
 * anything is updated. endAnimator stops the loop after its current pass and empties every group.
 * getTix exposes per-group pass counters so animations can derive their frame from elapsed passes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;

namespace PoRoBa
{
    public class Animator
    {

        /// <summary>
        /// Number of delay groups; delay index d means an update on every (d+1)th pass, so valid
        /// indices run 0 to 4.
        /// </summary>
        private static ushort DIFFERENT_DELAYS = 5;
        private static Thread animatorThread;
        /// <summary>
        /// Group d holds the objects updated when the pass counter is divisible by d+1; the loop
        /// and the registration methods only touch these lists while holding the type lock.
        /// </summary>
        private static ArrayList[] animatables = new ArrayList[DIFFERENT_DELAYS];
        /// <summary>
        /// tix[0] counts every pass and tix[d] counts only the passes on which group d fired; being
        /// ushort, each wraps to 0 after 65535.
        /// </summary>
        private static ushort[] tix = new ushort[DIFFERENT_DELAYS];
        private static bool running=false;

        static Animator()
        {
            for (int i = 0; i < DIFFERENT_DELAYS; i++)
                animatables[i] = new ArrayList();
        }

        public static void startAnimator()
        {
            if (running)
                return;
            // A loop stopped by endAnimator may still be in its last pass or sleep; it ends
            // before the new one starts.
            if (animatorThread != null)
                animatorThread.Join();
            running = true;
            animatorThread = new Thread(new ThreadStart(animationLoop));
            animatorThread.Start();
        }

        /// <summary>
        /// The flag is cleared before the lists are emptied, so the loop exits after the pass it
        /// may be in.
        /// </summary>
        public static void endAnimator()
        {
            running = false;

            lock (typeof(Animator))
            {
                for (int i = 0; i < DIFFERENT_DELAYS; i++)
                    animatables[i].Clear();
            }
        }

        public static void stopAllAnimations()
        {
            lock (typeof(Animator))
            {
                for (int i = 0; i < DIFFERENT_DELAYS; i++)
                    animatables[i].Clear();
            }
        }
        
        /// <summary>
        /// For delays beyond the tracked groups the count is estimated from the base counter: with
        /// tix[0] = 100 and myDelay = 10 the result is 10.
        /// </summary>
        public static ushort getTix(ushort myDelay)
        {
            if (myDelay >= DIFFERENT_DELAYS)
                return (ushort)(tix[0] / myDelay);
            else
                return tix[myDelay];
        }

        /// <summary>
        /// With onlyIfNew set, an object already in the group (by Equals) is not added twice;
        /// without it, duplicates are added and then updated once per entry. A delay above 4 throws
        /// because the array has five groups.
        /// </summary>
        public static void animateMe(IAnimatable toAnimate, byte delay, bool onlyIfNew)
        {
            lock (typeof(Animator))
            {
                if (onlyIfNew)
                {
                    for (int i = 0; i < animatables[delay].Count; i++)
                    {
                        if (toAnimate.Equals(animatables[delay][i]))
                            return;
                    }
                }
                animatables[delay].Add(toAnimate);
            }
        }

        public static void stopMyAnimation(IAnimatable toNotAnimate, byte delay)
        {
            lock (typeof(Animator))
            {
                // ArrayList.Remove drops only the first matching entry, so an object added twice
                // stays registered once.
                animatables[delay].Remove(toNotAnimate);
            }
        }

        protected static void animationLoop()
        {
            while (running)
            {
                // Counters are advanced outside the lock; group d fires when tix[0] % (d+1) == 0,
                // e.g. on pass 6 groups 0, 1, 2 (6 % 3) and 5 (6 % 6) fire, but not 3 or 4.
                tix[0]++;
                for (int i = 1; i < DIFFERENT_DELAYS; i++)
                {
                    if (tix[0] % (i + 1) == 0)
                        tix[i]++;
                }

                // Holding the lock for all updates keeps animateMe, stopMyAnimation and the
                // clearing methods from changing a list while it is being walked.
                lock (typeof(Animator))
                {
                    for (int i = 0; i < animatables[0].Count; i++)
                    {
                        ((IAnimatable)animatables[0][i]).update();
                    }
                    for (int i = 1; i < DIFFERENT_DELAYS; i++)
                    {
                        if (tix[0] % (i + 1) == 0)
                        {
                            for (int j = 0; j < animatables[i].Count; j++)
                            {
                                ((IAnimatable)animatables[i][j]).update();
                            }
                        }
                    }
                }
                // Input is polled once per pass, and any key that has just been pressed triggers a
                // screenshot.
                GXInput.Update();
                if (GXInput.AnyKeyJustPressed())
                {
                    GAPIwrap.screenShot();
                }

                Thread.Sleep(Constants.ANIMATOR_SLEEP);
            }
        }
    }

}
