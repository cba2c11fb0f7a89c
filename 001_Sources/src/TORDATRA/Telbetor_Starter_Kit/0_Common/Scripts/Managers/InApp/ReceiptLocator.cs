using System.IO;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit.InApp
{
  /// <summary>
  /// Where the App Store receipt of the app lies: the StoreKit folder of the app bundle, beside the Data folder.
  /// </summary>
  public static class ReceiptLocator
  {
    public static string GetReceiptPath()
    {
      return Path.Combine(Path.GetDirectoryName(Application.dataPath), "StoreKit", "receipt");
    }
  }
}
