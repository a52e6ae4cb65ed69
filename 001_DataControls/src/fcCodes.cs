/*
 * Builds a code string from a date and checks a candidate string against the code for the current
 * time. On any rejection the check delays, so every failed attempt takes about five seconds.
 */
using System;

namespace DataControls
{
  public static class fcCodes
  {
    // reproducable code; calculated from the date
    public static string Reproducable(DateTime date, int length)
    {
      // Packs the date into one number: year mod 25, then month, day and weekday, to a maximum of
      // 65099.
      int index = date.Year % 25 + 25 * (date.Month - 1 + 12 * (date.Day - 1 + 31 * (int)date.DayOfWeek));
      const string dictionary = "ABCDEFGHIJKLMNOPQRSTUVWXYZ.0123456789*abcdefghijklmnopqrstuvwxyz";

      string result = string.Empty;

      for (int offset = 0; offset < length; offset++)
      {
        int c = 0;

        for (int bindex = 0; bindex <= 5; bindex++)
        {
          // For offset 0 this samples bits 0, 3, 6, 9, 12 and then bit 0 again, which gives a
          // value from 0 to 63 for the 64-character dictionary.
          var biti = (offset + bindex * 3) % 15;
          c = c | Bit(index, biti) << bindex;
        }


        result += dictionary[c];
      }

      return result;
    }

    // does password pass calculation
    public static bool IsReproducable(string test)
    {
      var started = DateTime.Now;

      // Codes of three characters or fewer are always rejected.
      if (test.Length > 3 && test == Reproducable(started, test.Length))
        return true;

      while (DateTime.Now.Subtract(started).TotalSeconds < 5)
        System.Threading.Thread.Sleep(250);

      return false;
    }

    private static int Bit(int number, int index) { return (number >> index) & 1; }
  }
}
