/*
 * Exposes one event item to bindings: its title, two texts, icon, date, button label, type and
 * flags. Setters skip unchanged values and otherwise call OnPropertyChanged, and the text setters
 * also announce the computed properties built from those texts. SecondTextAsMarkdown and
 * OperatingAccessibility store nothing and are rebuilt from FirstText and SecondText on every
 * read.
 */
using Microsoft.Maui.Controls;
using ObveDex.Core.Models.Enums;
using ObveDex.Maui.Helpers;
using ObveDex.Maui.Resources;
using System;

namespace ObveDex.Maui.ViewModels
{
    public class EventItemViewModel : BaseViewModel
    {
        private string title;
        public string Title
        {
            get => title;
            set
            {
                if (string.Equals(title, value))
                    return;

                title = value;
                OnPropertyChanged();
            }
        }

        private string firstText;
        public string FirstText
        {
            get => firstText;
            set
            {
                if (string.Equals(firstText, value))
                    return;

                firstText = value;
                // OperatingAccessibility has no setter or field, so bindings only learn of its new
                // value through this call.
                OnPropertyChanged(nameof(OperatingAccessibility));
                OnPropertyChanged();
            }
        }

        private string secondText;
        public string SecondText
        {
            get => secondText;
            set
            {
                if (string.Equals(secondText, value))
                    return;

                secondText = value;
                // Both derived properties read SecondText, so both are announced here.
                OnPropertyChanged(nameof(SecondTextAsMarkdown));
                OnPropertyChanged(nameof(OperatingAccessibility));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A new FormattedString is built on every read, and a null SecondText is passed on to
        /// MarkdownHelper as is.
        /// </summary>
        public FormattedString SecondTextAsMarkdown => MarkdownHelper.GetFormattedString(SecondText, 14);

        public string OperatingAccessibility
        {
            get
            {
                // A null FirstText still yields a space from the concatenation, and a null
                // SecondText becomes empty. With FirstText "08:00" the result is the start label,
                // 08:00, two spaces, the end label, a period, a space, then SecondText.
                return $"{Strings.Operating_Start_Time} {FirstText + " "} {Strings.Operating_End_Time}. {SecondText}";
            }
        }

        private bool isUnseen;
        public bool IsUnseen
        {
            get => isUnseen;
            set
            {
                if (isUnseen == value)
                    return;

                isUnseen = value;
                OnPropertyChanged();
            }
        }

        private bool isOperatingInfo = false;
        public bool IsOperatingInfo
        {
            get => isOperatingInfo;
            set
            {
                if (isOperatingInfo == value)
                    return;

                isOperatingInfo = value;
                OnPropertyChanged();
            }
        }

        private string buttonText;
        public string ButtonText
        {
            get => buttonText;
            set
            {
                if (string.Equals(buttonText, value))
                    return;

                buttonText = value;
                OnPropertyChanged();
            }
        }

        private string icon;
        public string Icon
        {
            get => icon;
            set
            {
                if (string.Equals(icon, value))
                    return;

                icon = value;
                OnPropertyChanged();
            }
        }

        private DateTime? date;
        public DateTime? Date
        {
            get => date;
            set
            {
                // Equals on the nullable compares the wrapped DateTime values and counts two nulls
                // as equal, so clearing an already empty date raises nothing.
                if (Equals(date, value))
                    return;

                date = value;
                OnPropertyChanged();
            }
        }

        private EventType eventType;
        public EventType EventType
        {
            get => eventType;
            set
            {
                if (eventType == value)
                    return;

                eventType = value;
                OnPropertyChanged();
            }
        }
    }
}
