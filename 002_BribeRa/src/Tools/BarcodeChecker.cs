/*
 * Extracts the article number, the second field, from a pipe-separated barcode.
 */
using System;

namespace BribeRa.Tools
{
  public class BarcodeChecker
  {
    public BarcodeChecker()
    {
    }

    public string GetArticleNumber(string barcode)
    {
      string retVal = "";
      // Empty or non-delimited input yields null, not the empty retVal.
      if (String.IsNullOrEmpty(barcode))
        return null;

      if (!barcode.Contains("|"))
        return null;

      string[] Parts = barcode.Split('|');

      // At least six fields are required. "A|123|N|B|S|L" returns "123", while five fields return
      // null.
      if (Parts.Length < 6)
        return null;

      retVal = Parts[1]; // ArticleNumber
      var Name = Parts[2];
      var Supplier = Parts[4];
      var LocationID = Parts[5];

      return retVal;
    }
  }
}
