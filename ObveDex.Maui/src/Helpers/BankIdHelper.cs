/*
 * Supports the BankID sign-in and signing flows on the device. It turns a Base64 QR payload into
 * an image, builds the app-start URL from an auto-start token, and hands the opening of the BankID
 * app to the main thread when settings allow it. It also converts error or progress codes into
 * typed exceptions. Both Handle methods throw on every path, so a call to either always ends the
 * caller's current flow with an exception. The constants and time-span getters hold fixed timing
 * values for callers.
 */
using ObveDex.Core.Exceptions;
using ObveDex.Core.Interfaces.Services;
using ObveDex.Maui.Utils;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace ObveDex.Maui.Helpers;

public class BankIdHelper
{
    public const int SecondsBetweenRetries = 1;
    public const int RetryMaximumCount = 30;
    public const int CheckLoopMaximumRetrys = 20;

    public static ImageSource GenerateQrCodeImageFromBase64(string base64QrCode)
    {
        // Convert.FromBase64String throws FormatException when the text is not valid Base64, so a
        // malformed QR payload fails here rather than producing an empty image.
        var bitmap = SKBitmap.Decode(Convert.FromBase64String(base64QrCode));

        SKBitmapImageSource imageSource = new SKBitmapImageSource
        {
            Bitmap = bitmap
        };

        return imageSource;
    }

    /// <summary>
    /// Returns one second, the same value as SecondsBetweenRetries.
    /// </summary>
    public static TimeSpan GetGenerateNewTimeSpan()
    {
        return new TimeSpan(0, 0, 1);
    }

    /// <summary>
    /// Returns a fixed three-second span, three times the span from GetGenerateNewTimeSpan.
    /// </summary>
    public static TimeSpan GetCheckLoopTimeSpan()
    {
        return new TimeSpan(0, 0, 3);
    }

    public static string GetBankIdUrl(string autoStartToken)
    {
        // On Android the redirect query value is the literal text null. Every other platform
        // passes the app's own URL scheme as the redirect target, so the BankID app can return to
        // this app.
        return DeviceInfo.Platform == DevicePlatform.Android ? $"https://app.bankid.com/?autostarttoken={autoStartToken}&redirect=null" :
            $"https://app.bankid.com/?autostarttoken={autoStartToken}&redirect={"se.lannoza.lannoza://"}";
    }

    public static async Task<bool> TryOpenBankIdAsync(string bankIdUrl)
    {
        var settingsService = Utils.Services.GetService<ISettingsService>();
        // The launch is not awaited, so true only means the launch was handed to the main thread,
        // and an error from Launcher.OpenAsync does not change the result. When settings disallow
        // opening, nothing is launched and false is returned.
        if (settingsService.CanOpenBankId())
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Launcher.OpenAsync(bankIdUrl);
            });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every branch throws, so this never returns normally. Most codes become LoginFailedException;
    /// only CANCELLED becomes LoginCancelledException, which callers can catch separately from
    /// failures.
    /// </summary>
    public static void HandleBankIdLoginError(string errCodeOrProgressCode, string errCodeDescription = "")
    {
        switch (errCodeOrProgressCode)
        {
            // Only NO_USER_FOUND and ALREADY_IN_PROGRESS set ShowCustomErrorMessage, so just these
            // two are flagged for showing their own localized message.
            case "NO_USER_FOUND":
                throw new LoginFailedException(Resources.Strings.BankID_No_User_Found_Exception)
                {
                    Title = "Inte kund hos Lannoza",
                    ShowCustomErrorMessage = true
                };
            case "ALREADY_IN_PROGRESS":
                throw new LoginFailedException(Resources.Strings.BankID_Already_In_Progress_Exception)
                {
                    Title = "Identifiering redan påbörjad",
                    ShowCustomErrorMessage = true
                };
            // INVALID_PARAMETERS through CLIENT_ERR all carry the same internal-error message and
            // no ErrorCode, so only Title tells them apart.
            case "INVALID_PARAMETERS":
                throw new LoginFailedException(Resources.Strings.BankID_InternError_Exception_Message)
                {
                    Title = "Invalid parameters"
                };
            case "INTERNAL_ERROR":
                throw new LoginFailedException(Resources.Strings.BankID_InternError_Exception_Message)
                {
                    Title = "Internal error"
                };
            case "RETRY":
                throw new LoginFailedException(Resources.Strings.BankID_InternError_Exception_Message)
                {
                    Title = "retry"
                };
            case "ACCESS_DENIED_RP":
                throw new LoginFailedException(Resources.Strings.BankID_InternError_Exception_Message)
                {
                    Title = "Access denied rp"
                };
            case "NO_CONNECT_TO_BANKID":
                throw new LoginFailedException(Resources.Strings.BankID_InternError_Exception_Message)
                {
                    Title = "NO connect to bankid"
                };
            case "CLIENT_ERR":
                throw new LoginFailedException(Resources.Strings.BankID_InternError_Exception_Message)
                {
                    Title = "Client error"
                };
            // USER_CANCEL is treated as a failure with the cancelled message, unlike CANCELLED
            // below, which gets its own exception type and ErrorCode.
            case "USER_CANCEL":
                throw new LoginFailedException(Resources.Strings.BankID_Cancelled_Exception)
                {
                    Title = "User cancel"
                };
            case "CANCELLED":
                throw new LoginCancelledException("ErrCode: " + errCodeOrProgressCode + "\n ErrcodeDescription: " + errCodeDescription)
                {
                    Title = "Cancelled",
                    ErrorCode = Core.Models.Enums.ErrorCodeType.Cancelled
                };
            case "CERTIFICATE_ERR":
                throw new LoginFailedException(Resources.Strings.BankID_Certificate_Error_Exception)
                {
                    Title = "Certificate error"
                };
            case "EXPIRED_TRANSACTION":
                throw new LoginFailedException(Resources.Strings.BankID_Expired_Transaction_Exception)
                {
                    Title = "Expired transaction"
                };
            // Unknown codes keep the raw text in the message. For example, code FOO with no
            // description gives ErrCode: FOO, a line break, then ErrcodeDescription: with nothing
            // after it, plus ErrorCode UnknownLoginError.
            default:
                throw new LoginFailedException("ErrCode: " + errCodeOrProgressCode + "\n ErrcodeDescription: " + errCodeDescription)
                {
                    Title = "Login failed",
                    ErrorCode = Core.Models.Enums.ErrorCodeType.UnknownLoginError
                };
        }
    }

    /// <summary>
    /// Follows the same pattern as the login handler but uses the signing exceptions and a shorter
    /// code list. Codes such as INTERNAL_ERROR or CLIENT_ERR have no case here and fall to the
    /// default branch.
    /// </summary>
    public static void HandleBankIdSignError(string errCodeOrProgressCode, string errCodeDescription = "")
    {
        switch (errCodeOrProgressCode)
        {
            case "NO_USER_FOUND":
            {
                throw new SignFailedException(Resources.Strings.BankID_No_User_Found_Exception)
                {
                    Title = "Inte kund hos Lannoza",
                    ShowCustomErrorMessage = true
                };
            }
            case "ALREADY_IN_PROGRESS":
            {
                throw new SignFailedException(Resources.Strings.BankID_Already_In_Progress_Exception)
                {
                    Title = "Identifiering redan påbörjad",
                    ShowCustomErrorMessage = true
                };
            }
            case "USER_CANCEL":
            {
                throw new SignFailedException(Resources.Strings.BankID_Cancelled_Exception)
                {
                    Title = "User cancel",
                };
            }
            case "CANCELLED":
            {
                throw new SignCancelledException("ErrCode/ProgressCode: " + errCodeOrProgressCode + "\n ErrcodeDescription: " + errCodeDescription)
                {
                    Title = "Cancelled",
                    ErrorCode = Core.Models.Enums.ErrorCodeType.SignCancelled
                };
            }
            // FAILED throws SignCancelledException yet sets ErrorCode SignFailed, so code catching
            // the cancelled type must check ErrorCode to tell it from CANCELLED.
            case "FAILED":
            {
                throw new SignCancelledException("ErrCode/ProgressCode: " + errCodeOrProgressCode + "\n ErrcodeDescription: " + errCodeDescription)
                {
                    Title = "Failed",
                    ErrorCode = Core.Models.Enums.ErrorCodeType.SignFailed
                };
            }
            case "CERTIFICATE_ERR":
            {
                throw new SignFailedException(Resources.Strings.BankID_Certificate_Error_Exception)
                {
                    Title = "Certificate error"
                };
            }
            case "EXPIRED_TRANSACTION":
            {
                throw new SignFailedException(Resources.Strings.BankID_Expired_Transaction_Exception)
                {
                    Title = "Expired transaction"
                };
            }
            // Shares ErrorCode SignFailed with FAILED, but throws SignFailedException and prefixes
            // the message with ErrCode: instead of ErrCode/ProgressCode:.
            default:
                {
                    throw new SignFailedException("ErrCode: " + errCodeOrProgressCode + "\n ErrcodeDescription: " + errCodeDescription)
                    {
                        Title = "Signing failed",
                        ErrorCode = Core.Models.Enums.ErrorCodeType.SignFailed
                    };
                }
        }
    }
}
