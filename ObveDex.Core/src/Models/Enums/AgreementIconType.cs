/*
 * Agreement icon kinds; Unknown is zero, so unset values read as Unknown.
 */
namespace ObveDex.Core.Models.Enums;

public enum AgreementIconType
{
	Unknown,
	Elhandel,
	Elnat,
	Fjarrvarme,
	FjarrvarmeService,
	ElhandelProduktion
}
