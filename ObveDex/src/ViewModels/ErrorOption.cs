/*
 * Turns ErrorOptionItem data into a tree of ErrorOption nodes for the guided fault screens. Each
 * node copies its item's fields and converts its children recursively. The constructor leaves
 * PreviousOption null. CheckPointHelpText joins the checkpoint titles into one help string.
 */
using ObveDex.Core.Models.AppItems;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ObveDex.ViewModels
{
    public class ErrorOption : INotifyPropertyChanged
    {
        public ErrorOption(ErrorOptionItem item)
        {
            Id = item.Id;
            Question = item.Question;
            Title = item.Title;
            // This recursion converts the whole subtree at once. item.Options must not be null at
            // any level, or Select throws.
            Options = item.Options.Select(option => new ErrorOption(option)).ToList();
            // An option with known issues is shown disabled.
            IsDisabled = item.KnownIssues;
            ErrorReport = item.ErrorReport;
            Checkpoints = item.Checkpoints;
            IconSource = item.IconId;
            GroupId = item.GroupId;
            HelpText = item.HelpText;
        }

        public ErrorOption()
        {

        }
        public int Id { get; set; }

        public string Question { get; set; }

        public string Title { get; set; }
        
        public string IconSource { get; set; }

        public bool IsDisabled { get; set; }

        public string GroupId { get; set; }

        public string HelpText { get; set; }

        /// <summary>
        /// A null or empty GroupId gives false.
        /// </summary>
        public bool IsSubscriptionItem => !string.IsNullOrEmpty(GroupId);

        public List<ErrorOption> Options { get; set; } = new List<ErrorOption>();

        public ErrorOption PreviousOption { get; set; }

        public ErrorReportItem ErrorReport { get; set; }

        public List<CheckPointItem> Checkpoints { get; set; }

        public string CheckPointHelpText
        {
            get
            {
                var checkpointsText = string.Empty;

                // A null or empty checkpoint list gives an empty string.
                if (Checkpoints?.Any() != true) return checkpointsText;

                foreach (var checkPointItem in Checkpoints)
                {
                    // For example, the titles "Fuse" and "Meter" give "Fuse. Meter. ", which ends
                    // with a space.
                    checkpointsText += checkPointItem.Title+". ";
                }

                return checkpointsText;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
