/*
 * String-carrying messages for the CommunityToolkit messenger; each type lets recipients register
 * for one kind of event, such as logout or app resume.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace ObveDex.Core.Services;

public class OperatingInfoNotificationMessage(string value) : ValueChangedMessage<string>(value);

public class AppResumedMessage(string value) : ValueChangedMessage<string>(value);

public class MonitorNotificationMessage(string value) : ValueChangedMessage<string>(value);

public class LogoutMessage(string value) : ValueChangedMessage<string>(value);

public class ClearLoginForm(string value) : ValueChangedMessage<string>(value);
