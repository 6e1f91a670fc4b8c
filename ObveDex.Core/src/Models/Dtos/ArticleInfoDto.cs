/*
 * One price article row with a name and unit, a value and a VAT value, the VAT value preformatted
 * as text, and a discount flag.
 */
namespace ObveDex.Core.Models.Dtos;

public class ArticleInfoDto
{
    public string ArticleUnit { get; set; }
    public string ArticleName { get; set; }
    public double ArticleValue { get; set; }
    public double ArticleVatValue { get; set; }
    public string ArticleVatValueFormatted { get; set; }
    public bool IsDiscount { get; set; }
}
