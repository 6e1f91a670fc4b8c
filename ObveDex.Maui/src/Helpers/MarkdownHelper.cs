namespace ObveDex.Maui.Helpers;

public static class MarkdownHelper
{
    public static FormattedString GetFormattedString(this string? text, double fontSize)
    {
        string boldSeperator = "**";
        
        FormattedString formattedString = new FormattedString();

        string workingText = text;

        while (!string.IsNullOrWhiteSpace(workingText))
        {
            // Stopping loop if something goes wrong
            try
            {
                // Getting index of the first '**'
                int indexFirstBold = workingText.IndexOf(boldSeperator);

                // '**' found
                if (indexFirstBold >= 0)
                {
                    // If '**' isn't first char we should first add the regular text before '**'
                    if (indexFirstBold > 0)
                    {
                        string firstRegularText = workingText.Substring(0, indexFirstBold);
                        
                        formattedString.Spans.Add(new Span
                        {
                            FontFamily = "SKSansRegular",
                            Text = firstRegularText,
                            FontSize = fontSize,
                            LineHeight = GetLineHeight(),
                        });
                    }

                    // Removing text before and including firstBoldIndex
                    workingText = workingText.Substring(indexFirstBold + 2);
                    
                    // Getting index of the second '**'
                    int indexSecondBold = workingText.IndexOf(boldSeperator);

                    // Getting text between '**'
                    string boldText = workingText.Substring(0, indexSecondBold);
                    
                    // Adding it as bold line
                    formattedString.Spans.Add(new Span
                    {
                        FontFamily = "SKSansBold",
                        Text = boldText,
                        FontSize = fontSize,
                        LineHeight = GetLineHeight(),
                    });

                    // Removing text before and including indexSecondBold
                    workingText = workingText.Substring(indexSecondBold + 2);
                }
                else
                {
                    // no '**' found, adding all text as regular
                    formattedString.Spans.Add(new Span
                    {
                        FontFamily = "SKSansRegular",
                        Text = workingText,
                        FontSize = fontSize,
                        LineHeight = GetLineHeight(),
                    });

                    break;
                }

            }
            catch(Exception)
            {
                // If anything goes unpredictable, add the text as regular
                formattedString = new FormattedString();
                formattedString.Spans.Add(new Span
                {
                    FontFamily = "SKSansRegular",
                    Text = text,
                    FontSize = fontSize,
                    LineHeight = GetLineHeight(),
                });
                
                break;
            }
        }
        
        return formattedString;
    }
    
    private static double GetLineHeight()
    {
        // Getting the default line heigh by accident causes and uneven vertical margin.
        // For iOS we need to correct it by changing the LineHeight to 1.2.
        
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return 1.2;
        }
        else
        {
            return 1;
        }
    }
    
}
