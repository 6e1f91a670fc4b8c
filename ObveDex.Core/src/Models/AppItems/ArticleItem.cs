/*
 * Holds one price article row with raw and VAT values, a formatted VAT string and layout flags.
 * Names default to bold and values to non-bold.
 */
namespace ObveDex.Core.Models.AppItems;
public class ArticleItem
{
	public string ArticleUnit { get; set; }
	public string ArticleName { get; set; }
	public double ArticleValue { get; set; }
	public double ArticleVatValue { get; set; }
	public string ArticleVatValueFormatted { get; set; }
	public bool BoldArticleName { get; set; } = true;
	public bool BoldArticleValue { get; set; } = false;
	/// <summary>
	/// The internal setter means only code in the same assembly can mark a row as a header.
	/// </summary>
	public bool IsHeader { get; internal set; } = false;
	public bool IsDiscount { get; set; } = false;
	public int Margin {  get; set; } = 0;
}
