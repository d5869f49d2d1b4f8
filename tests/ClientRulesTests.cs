/*
 * Checks client rules that need no server: the input filter across its flag combinations, a
 * logger's level threshold as seen in captured console output, a death animation controller that
 * is initialised twice, Spine powerup attachments and delayed hit effects driven frame by frame
 * through UnityHost.RunFrame, and the countdown in TimeContainer. Each test that changes shared
 * state (the console writers, a shared logger's level, or created game objects) puts it back in a
 * finally block, so later tests start from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using com.syvefen.core.log;
using com.syvefen.fra.gamePlay;
using com.syvefen.fra.model;
using com.syvefen.fra.powerups;
using com.syvefen.fra.spine;
using com.syvefen.fra.utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Logger = com.syvefen.core.log.Logger;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ClientRulesTests
    {
        [Theory]
        [InlineData("Bob_42", true, true, false, "Bob42")]            // accepts letters and digits, drops the rest
        [InlineData("  Big  Clan ", false, true, false, "Big  Clan")] // the final check trims the ends
        [InlineData("Big Clan ", false, false, false, "Big Clan ")]   // while typing the end is kept
        [InlineData(" Bob!#12#3 ", true, true, true, "Bob#123")]      // one '#' for name#code, whitespace removed
        [InlineData("Bob#12", true, true, false, "Bob12")]           // '#' rejected where no code is allowed
        [InlineData("$%&", true, true, true, "")]
        [InlineData(null, true, true, true, "")]
        public void CheckInputStringAcceptsTrimsAndRejects(string input, bool removeWhitespace, bool final, bool allowHashTag, string expected)
        {
            // Each row is a single call. The null input row expects an empty string back, not
            // null.
            Assert.Equal(expected, InputChecker.CheckInputString(input, removeWhitespace, final, allowHashTag, null));
        }

        [Fact]
        public void LoggerWritesOnlyAtOrAboveItsLevel()
        {
            // Loggers.Sound is a shared instance, so its level is saved here and put back in the
            // finally block. Otherwise every later test would inherit the Warn threshold.
            Logger logger = Loggers.Sound;
            LogLevel before = logger.level;
            TextWriter oldOut = Console.Out, oldError = Console.Error;
            var output = new StringWriter();
            // Out and Error share one writer, so the assertions hold whichever stream a given
            // level writes to.
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                // With Warn as the threshold, Trace, Debug and Info fall below it and must write
                // nothing. Warn and Error are at or above it and must appear.
                logger.level = LogLevel.Warn;
                logger.Trace("rules-trace");
                logger.Debug("rules-debug");
                logger.Info("rules-info {0}", 1);
                logger.Warn("rules-warn {0}", 2);
                logger.Error("rules-error {0}", 3);
            }
            finally
            {
                // These run in finally, so an exception from a logging call cannot leave the
                // console redirected for the rest of the run.
                Console.SetOut(oldOut);
                Console.SetError(oldError);
                logger.level = before;
            }
            string written = output.ToString();
            Assert.DoesNotContain("rules-trace", written);
            Assert.DoesNotContain("rules-debug", written);
            Assert.DoesNotContain("rules-info", written);
            // The expected text shows the output format: the logger's name, a colon, then the
            // message with its arguments filled in. For example, "rules-warn {0}" with 2 becomes
            // "Sound:rules-warn 2".
            Assert.Contains("Sound:rules-warn 2", written);
            Assert.Contains("Sound:rules-error 3", written);
        }

        [Fact]
        public void TheSessionsDeathAnimationControllerStartsASecondRace()
        {
            // The one controller LoadingAssets instantiates for the session, with its prefab's pool objects.
            var controller = SocialTestBase.Fill(new GameObject("DeathAnimationController").AddComponent<DeathAnimationController>());
            try
            {
                // What GameController.InitGame calls at the start of each race.
                controller.Init(new List<Player>());
                // The second Init is what the test checks. It passes only if starting another race
                // on the same controller, with a new empty list, does not throw.
                controller.Init(new List<Player>());
            }
            finally
            {
                // DestroyImmediate removes the object at once rather than at the end of a frame,
                // because no further frame is run here.
                Object.DestroyImmediate(controller.gameObject);
            }
        }

        [Fact]
        public void PowerupEffectsShowAgainOnTheNextUse()
        {
            var body = new GameObject("Spine", typeof(SkeletonAnimation), typeof(SpineSetupController), typeof(SpineAnimationHandler));
            var hit = new GameObject("Hit", typeof(SkeletonAnimation), typeof(EffectModule));
            try
            {
                // A second powerup used while the first one's hand animation is still playing keeps its own image.
                Skeleton skeleton = body.GetComponent<SkeletonAnimation>().Skeleton;
                // Ids 3 and then 5 are used back to back. The slot must end up holding the second
                // use's attachment, "powerups/5", not the first one's.
                body.GetComponent<SpineAnimationHandler>().PlayUseAnimation("throw", 3);
                body.GetComponent<SpineAnimationHandler>().PlayUseAnimation("throw", 5);
                Assert.Equal("powerups/5", skeleton.FindSlot("pu_general").Attachment.Name);

                // A delayed effect plays on each trigger, not only on the first one.
                skeleton = hit.GetComponent<SkeletonAnimation>().Skeleton;
                EffectModule effect = hit.GetComponent<EffectModule>();
                // The effect is set to react to OnHit after 0.05 seconds and to put the "hit"
                // attachment into the "pu_hit" slot of this object's own skeleton.
                effect.TriggerOn = EffectModule.TriggerType.OnHit;
                effect.TriggerDelay = 0.05f;
                effect.AttachmentsSpine = hit.GetComponent<SkeletonAnimation>();
                effect.Attachments.AddRange(new[] { "pu_hit", "hit" });
                for (int use = 0; use < 2; use++)
                {
                    // Clearing the slot before each use means the wait below and the assertion can
                    // only be satisfied by a fresh attachment, not by the one the previous use
                    // left behind.
                    skeleton.SetAttachment("pu_hit", null);
                    effect.RequestTrigger(EffectModule.TriggerType.OnHit, hit);
                    // Waits at most 50 frames of about 10 ms each (roughly half a second), far
                    // longer than the 0.05 s delay, and stops as soon as the slot is filled.
                    for (int frame = 0; frame < 50 && skeleton.FindSlot("pu_hit").Attachment == null; frame++)
                    {
                        Thread.Sleep(10);
                        UnityHost.RunFrame();
                    }
                    // The null-conditional turns a slot that is still empty after the wait into a
                    // null name. The failure then shows as a value mismatch rather than a
                    // NullReferenceException.
                    Assert.Equal("hit", skeleton.FindSlot("pu_hit").Attachment?.Name);
                }
            }
            finally
            {
                Object.DestroyImmediate(body);
                Object.DestroyImmediate(hit);
            }
        }

        [Fact]
        public void TimeContainerCountsDownToZero()
        {
            var timer = new TimeContainer(2);
            Assert.Equal(2, timer.GetSecondsRemaining());
            timer.SetSecondsRemaining(1);
            // After 1 second is set, 1.1 seconds of sleep lets the full second pass with margin,
            // so the count must read 0 rather than a negative number.
            Thread.Sleep(1100);
            Assert.Equal(0, timer.GetSecondsRemaining());
            // A negative value set directly also reads back as 0, so the remaining time is never
            // reported below zero.
            timer.SetSecondsRemaining(-5);
            Assert.Equal(0, timer.GetSecondsRemaining());
        }
    }
}
