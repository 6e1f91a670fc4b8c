/*
 * Sends HTTP requests to the backend and turns the replies into typed results or typed exceptions.
 * The raw overload serializes any parameter object to a JSON body, sends it through a named client
 * from the factory, follows one 301, and returns the status code with the body read as a string,
 * bytes or stream. The generic overload calls it and then deserializes a 200 reply as JSON or XML,
 * or casts it. It maps a 500 reply's error code to an exception type. On a DST error it can run a
 * silent login with stored credentials and replay the request once with the new token. GetUrl
 * builds request addresses from an environment variable or a built-in default base.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ObveDex.Core.Models;
using ObveDex.Core.Models.Enums;
using ObveDex.Core.Exceptions;
using System.Xml;
using CommunityToolkit.Mvvm.Messaging;
using ObveDex.Core.Services;

namespace ObveDex.Core
{
    /// <summary>
    /// Base class for services; subclasses call the protected request helpers and GetUrl rather
    /// than creating HttpClient instances themselves.
    /// </summary>
    public class BaseService
    {
        /// <summary>
        /// Supplies the "Backend" named client for every request; it is set once in the constructor
        /// and never replaced.
        /// </summary>
        private readonly IHttpClientFactory _httpClientFactory;

        public BaseService(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// Returns the status code and body of a single logical request without throwing on non-200
        /// statuses; only transport errors, cancellation and bad URLs escape. A 200 body is read
        /// according to parseType. Any other status always reads the body as a string so callers
        /// can parse an error payload. The timeout is in seconds and defaults to 30 here, but the
        /// generic overload passes its own default of 60.
        /// </summary>
        protected async Task<ResponseData> MakeRequestAsync(string url, HttpMethod httpMethod, object param = null, ParseType parseType = ParseType.JSON, int timeout = 30, CancellationTokenSource cancellationToken = null)
        {
            try
            {
                // A token source is created when none is given so the timeout below always has
                // something to cancel; a caller-supplied source is reused, and its deadline is
                // changed too.
                if(cancellationToken == null)
                {
                    cancellationToken = new CancellationTokenSource();
                }

                // One deadline covers both the first send and any redirect follow-up, because both
                // use the same token; with timeout 60, both sends together get 60 seconds.
                cancellationToken.CancelAfter(TimeSpan.FromSeconds(timeout));
                var client = _httpClientFactory.CreateClient("Backend");
                var requestMessage = new HttpRequestMessage(httpMethod, new Uri(url));

                if (param != null)
                {
                    var json = JsonConvert.SerializeObject(param);
                    // The body is always JSON in UTF-8, whatever parseType says; parseType only
                    // controls how the reply is read.
                    requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                var response = await client.SendAsync(requestMessage, cancellationToken.Token);

                // Only a single 301 is followed; if the second reply is also a 301, it is returned
                // as a non-200 result. The same content object is attached to the new message so
                // the body is sent again to the Location address.
                if (response.StatusCode == HttpStatusCode.Moved)
                {
                    requestMessage = new HttpRequestMessage(httpMethod, response.Headers.Location) { Content = requestMessage.Content };
                    response = await client.SendAsync(requestMessage, cancellationToken.Token);
                }

                var responseData = new ResponseData { ResultStatusCode = response.StatusCode };

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // For a parseType not listed here, a 200 reply leaves Data unset.
                    if (parseType == ParseType.JSON || parseType == ParseType.XML)
                    {
                        responseData.Data = await response.Content.ReadAsStringAsync();
                    }
                    else if (parseType == ParseType.BYTES)
                    {
                        responseData.Data = await response.Content.ReadAsByteArrayAsync();
                    }
                    else if (parseType == ParseType.STREAM)
                    {
                        responseData.Data = await response.Content.ReadAsStreamAsync();
                    }
                } else {
                    // Error bodies are read as text regardless of parseType, because the generic
                    // overload expects a JSON error model or includes the text in an exception
                    // message.
                    responseData.Data = await response.Content.ReadAsStringAsync();
                }

                return responseData;
            }
            catch(TaskCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Wraps the raw request and either returns a T or throws. A 200 reply is converted using
        /// parseType. A 500 reply is read as an ErrorModel and its ErrorCode chooses the exception
        /// type. Every other status becomes a general communication exception. The updateDst flag
        /// allows at most one session refresh and replay per call chain, because the replay passes
        /// false.
        /// </summary>
        protected async Task<T> MakeRequestAsync<T>(string url, HttpMethod httpMethod, object param = null, ParseType parseType = ParseType.JSON, int timeout = 60, bool updateDst = true, CancellationTokenSource cancellationToken = null)
        {
            // Declared outside the try so the final else branch can still refer to it when
            // building messages.
            ResponseData responseData = null;
            try
            {
                responseData = await MakeRequestAsync(url, httpMethod, param, parseType, timeout, cancellationToken);

                if (responseData.ResultStatusCode == HttpStatusCode.OK)
                {
                    if (parseType == ParseType.JSON)
                    {
                        // Dates in the JSON are parsed as DateTime values in ISO format, and nulls
                        // in the payload leave the matching members of T at their defaults.
                        return JsonConvert.DeserializeObject<T>(responseData.Data?.ToString(), new JsonSerializerSettings { DateFormatHandling = DateFormatHandling.IsoDateFormat, DateParseHandling = DateParseHandling.DateTime, NullValueHandling = NullValueHandling.Ignore });
                    }
                    else if (parseType == ParseType.XML)
                    {
                        // XML replies go through XmlSerializer, so T must be a type that
                        // XmlSerializer can handle, with a public parameterless constructor.
                        XmlSerializer xsSubmit = new XmlSerializer(typeof(T));
                        using (var reader = XmlReader.Create(new System.IO.StringReader(responseData.Data.ToString())))
                        {
                            return (T)xsSubmit.Deserialize(reader);
                        }
                    }
                    else
                    {
                        // For BYTES and STREAM the stored value is cast directly, so T must be
                        // byte[] or a Stream-compatible type, otherwise the cast throws
                        // InvalidCastException.
                        return (T)responseData.Data;
                    }
                }
                else if (responseData.ResultStatusCode == HttpStatusCode.InternalServerError)
                {
                    // A 500 body is expected to be a JSON ErrorModel; if it is not valid JSON, the
                    // deserializer's exception propagates instead of a mapped one.
                    var error = JsonConvert.DeserializeObject<ErrorModel>(responseData.Data.ToString());
                    var errorCodeType = error.ErrorCode;
                    switch (errorCodeType)
                    {
                        case ErrorCodeType.DSTException:
                            {
                                var users = await DatabaseRepository.Current.LoadAllAsync<Models.AppItems.UserItem>();
                                // The first stored user decides the login method; with no users,
                                // loginMethod is null, which skips the BankId branch and goes on
                                // to the silent-login path.
                                var loginMethod = users?.FirstOrDefault()?.LoginMethod;

                                if (loginMethod == LoginMethod.BankId)
                                {
                                    // For BankId sessions no silent refresh is attempted. A logout
                                    // message is broadcast to registered recipients, and the
                                    // session-expired exception is marked not to be logged.
                                    WeakReferenceMessenger.Default.Send(new LogoutMessage("DstException"));
                                    throw new SessionExpiredException($"Session for BankID has expired")
                                    {
                                        ErrorCode = error.ErrorCode,
                                        LogException = false
                                    };
                                }

                                // This is reached on the replayed request (updateDst false), so a
                                // second DST error surfaces instead of starting another refresh.
                                if (!updateDst)
                                {
                                    throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage }")
                                    {
                                        ErrorCode = error.ErrorCode,
                                        LogException = false
                                    };
                                }

                                // Returns false rather than throwing for most failures, including
                                // BankId users and missing credentials, so the check below covers
                                // all of them.
                                bool didUpdate = await MakeSilentLoginAsync();

                                if (!didUpdate)
                                {
                                    throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage }")
                                    {
                                        ErrorCode = error.ErrorCode,
                                        LogException = false
                                    };
                                }
                                // The original parameters are re-serialized into a JObject so the
                                // fresh token can be added as a "Dst" property. For example, a
                                // param with Id = 5 is sent as {"Id":5,"Dst":<token>}. With no
                                // param the body contains only Dst.
                                var requestUrl = JObject.Parse(param != null ? JsonConvert.SerializeObject(param) : "{}");
                                // The token is read after the silent login so the replay carries
                                // the value stored by that login rather than the one that failed.
                                requestUrl["Dst"] = await SecureRepository.Current.LoadAsync<string>("Token");

                                // The replay does not pass the caller's token source, so the raw
                                // overload creates a fresh one with the same timeout. A
                                // cancellation of the caller's source does not reach this second
                                // request.
                                return await MakeRequestAsync<T>(url, httpMethod, requestUrl.ToObject(typeof(object)) as object, parseType, timeout: timeout, updateDst: false);
                            }
                        case ErrorCodeType.CommunicationError:
                            // Each case below keeps the server's ErrorCode on the thrown exception
                            // so callers can branch on it; the message combines the code's name
                            // with the server's inner error and inner exception text.
                            throw new ServerCommunicationException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.Timeout:
                            // The standard TimeoutException has no ErrorCode property, so only the
                            // message carries the server's code here.
                            throw new TimeoutException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}");

                        //Sign
                        case ErrorCodeType.SignPersonnrNotValidOnCustomer:
                            throw new SignFailedException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        case ErrorCodeType.SignFailed:
                            throw new SignCancelledException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        case ErrorCodeType.SignCancelled:
                            throw new SignCancelledException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        case ErrorCodeType.UnknownSignError:
                            throw new SignFailedException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        // Login
                        case ErrorCodeType.IdentificationAlreadyInProgress:
                            throw new LoginFailedException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.AuthCannotBeCompleted:
                            throw new LoginFailedException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.UserDidNotCompleteAuth:
                            throw new LoginFailedException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.UnknownLoginError:
                            throw new LoginFailedException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        // Invoice
                        case ErrorCodeType.InvoiceNotFound:
                            throw new InvoiceNotFoundException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        // Smartcontrol
                        case ErrorCodeType.SmartControlServerNotResponding:
                            throw new SmartControlServerNotRespondingException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartControlSubscriptionNotValid:
                            throw new SmartControlErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartControlError:
                            throw new SmartControlErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        // Smartinsights
                        case ErrorCodeType.SmartInsightsServerNotResponding:
                            throw new SmartInsightsServerNotRespondingException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartInsightsError:
                            throw new SmartInsightsErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartInsightsSubscriptionNotValid:
                            throw new SmartInsightsErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartInsightsHomeProfileIncomplete:
                            throw new SmartInsightsErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartInsightsNotEnoughContributers:
                            throw new SmartInsightsErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartInsightsNoMatchingGroup:
                            throw new SmartInsightsErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.SmartInsightsNotEnoughData:
                            throw new SmartInsightsErrorException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };

                        // General
                        case ErrorCodeType.NotFound:
                            throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.ObjectNotFound:
                            throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.TecnicalIssue:
                            throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.Cancelled:
                            throw new LoginCancelledException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.Unknown:
                            throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        case ErrorCodeType.BadRequest:
                            throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                        // Codes without their own case become a general RequestException, so newly
                        // added server codes still throw something catchable.
                        default:
                            throw new RequestException($"{ErrorCode.ErrorCodeName(error.ErrorCode)}\n InnerError: {error.InnerErrorMessage}\n InnerException: {error.InnerExceptionMessage}")
                            {
                                ErrorCode = error.ErrorCode
                            };
                    }
                }
                else
                {
                    if (responseData != null)
                    {
                        // Used for every status other than 200 and 500. For example, a 404
                        // produces "Statuscode: NotFound (404)" followed by the endpoint and the
                        // body text read by the raw overload.
                        throw new ServerCommunicationGeneralException($"Statuscode: {responseData?.ResultStatusCode} ({(int?)responseData?.ResultStatusCode}),\n Endpoint: {url},\n Error: {responseData?.Data?.ToString()}");
                    }
                    throw new BaseException($"Statuscode: {responseData?.ResultStatusCode}\n Endpoint: {url},\n Error: {responseData?.Data?.ToString()}");
                }
            }
            catch (TaskCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Tries to renew the session with the stored username and password and reports success as
        /// a bool. The credential reads happen before the try, so a failure there propagates.
        /// Inside the try, every failure turns into false: an empty or missing user list, a BankId
        /// user, an unknown login method, or a null result from the login service.
        /// </summary>
        protected async Task<bool> MakeSilentLoginAsync()
        {
            var email = await SecureRepository.Current.LoadAsync<string>("Username");
            var pinCode = await SecureRepository.Current.LoadAsync<string>("Password");

            try
            {
                var users = await DatabaseRepository.Current.LoadAllAsync<Models.AppItems.UserItem>();
                // Throwing here and below only routes control to the catch, which converts it to
                // false.
                if (!users.Any())
                {
                    throw new Exception("could not silent login - no users");
                }
                var user = users.FirstOrDefault();

                // BankId sessions cannot be renewed without the user, so this method reports
                // failure for them; the caller handles BankId before calling here.
                if (user.LoginMethod == LoginMethod.BankId)
                {
                    throw new SessionExpiredException($"Session for BankID has expired");
                } else if (user.LoginMethod == LoginMethod.UserCredentials)
                {

                    // Any non-null result counts as success; the new token is expected to be in
                    // the secure store afterwards, where the DST retry reads it under "Token".
                    var dto = await LoginService.Current.SilentLoginAsync(email, pinCode);
                    if (dto != null)
                    {
                        return true;
                    }
                    else
                    {
                        throw new Exception("could not silent login");
                    }

                } else
                {
                    throw new Exception("could not silent login");
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Concatenates the base address and method with no separator, so the method must supply
        /// any leading slash. For example, base "B" and method "/users" give "B/users". The
        /// OBVEDEX_BACKEND_URL environment variable overrides the built-in default and is read
        /// again on every call.
        /// </summary>
        protected static string GetUrl(string method)
        {
            return (Environment.GetEnvironmentVariable("OBVEDEX_BACKEND_URL") ?? "https://appservices1.example/00000000-0000-0000-0000-000000000000") + method;
        }
    }
}
