/*
 * Checks the local reminders scheduled when the game goes to the background. Console output goes
 * into a StringWriter, and only text written after a recorded length is searched, so earlier log
 * lines cannot match. Pausing must log 8 notifications with ids 1 to 8, due 1, 2, 3, 5, 7, 10, 14
 * and 60 days from now within a minute, each with its text rather than its loca key. Unpausing
 * must log the cancellation of all 8.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GalsaNia.Tests.Game.Jobs {
  /// <summary>The local reminders to come back, as the device's notification service logs them.</summary>
  public class ReminderJobTests {
    [Fact]
    public void GoingToTheBackgroundSchedulesTheLoginRemindersAndComingBackCancelsThem() {
      var console = Console.Out;
      var log = new StringWriter();
      // TextWriter.Synchronized makes the writer thread-safe, so writes from different threads do
      // not interleave inside it.
      Console.SetOut(TextWriter.Synchronized(log));
      try {
        using (var game = GameRun.Started(new GameRun())) {
          var start = log.ToString().Length;
          PlayerLoop.Pause(true);
          var now = DateTime.Now;
          // Group 1 is the id, group 2 the text from its opening quote onward, and group 3 the due
          // time.
          var scheduled = Regex.Matches(log.ToString().Substring(start), "Local notification (\\d+) (\".*) at (.+)").Cast<Match>().ToList();
          Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, scheduled.Select(each => int.Parse(each.Groups[1].Value)));
          var days = new[] { 1, 2, 3, 5, 7, 10, 14, 60 };
          for (var i = 0; i < days.Length; i++) {
            // The time is parsed with this exact format in the invariant culture. For example,
            // index 4 must fall about 7 days after now.
            var fires = DateTime.ParseExact(scheduled[i].Groups[3].Value.Trim(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange((fires - now.AddDays(days[i])).TotalSeconds, -60, 60);
            // Shown with its texts, not its loca keys.
            Assert.DoesNotContain("push_notification_", scheduled[i].Groups[2].Value);
          }
          // Entry 1 is the 2-day reminder, which must carry both of these texts.
          Assert.Contains("Your fields are ripe", scheduled[1].Groups[2].Value);
          Assert.Contains("Your crops are ready to harvest.", scheduled[1].Groups[2].Value);

          start = log.ToString().Length;
          PlayerLoop.Pause(false);
          var cancelled = Regex.Matches(log.ToString().Substring(start), "Local notification (\\d+) cancelled").Cast<Match>();
          Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, cancelled.Select(each => int.Parse(each.Groups[1].Value)));
        }
      } finally {
        // Restores the original Console.Out even when an assert fails.
        Console.SetOut(console);
      }
    }
  }
}
