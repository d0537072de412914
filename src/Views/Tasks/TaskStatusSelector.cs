/*
 * A popup page that shows four status rows for a task, enables and shades each row according to
 * the view model's status string, and writes a new status string back when a row is tapped. The
 * constructor builds each row with its image, label and tap handler. It stacks the rows and a
 * separator inside a scroll view, then calls SetStatus once. SetStatus dispatches on the status
 * string to one of seven methods, and each of them sets the enabled flag and background of all
 * four rows. The rows are styled only at construction, so a tap updates the view model but this
 * page does not restyle itself afterwards.
 */
using System;
using System.Threading.Tasks;
using iService.Controls;
using iService.Models.BusinessObjects.Major;
using iService.Models.ViewModels;
using iService.Resources;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Task = iService.Models.BusinessObjects.Major.Task;

namespace iService.Views.Tasks
{
  public class TaskStatusSelector : Rg.Plugins.Popup.Pages.PopupPage
  {
    #region Fields
    private readonly StatusItem _acknowledged;
    private readonly StatusItem _progress;
    private readonly StatusItem _hold;
    private readonly StatusItem _closed;

    /// <summary>
    /// Shared with the caller; every tap handler writes into it rather than returning a result.
    /// </summary>
    private readonly TaskViewModel _taskViewModel;
    #endregion

    #region Constructor
    public TaskStatusSelector(TaskViewModel taskViewModel)
    {
      _taskViewModel = taskViewModel;

      _acknowledged = new StatusItem
      {
        Source = Task.StatusImage("Acknowledged",
          (Color) Application.Current.Resources["Secondary"],
          (Color) Application.Current.Resources["Primary"]),
        Label = AppResources.Acknowledged
      };
      _acknowledged.OnItemTapped += (e, p) => _taskViewModel.Status = "Acknowledged";

      _progress = new StatusItem
      {
        Source = Task.StatusImage("In Progress",
          (Color) Application.Current.Resources["Secondary"],
          (Color) Application.Current.Resources["Primary"]),
        Label = AppResources.InProgress
      };
      // In Progress is the only handler with a branch, because it is the way out of the pending
      // PreHold and PreClose states.
      _progress.OnItemTapped += (e, p) =>
      {
        // From any status other than PreHold or PreClose, this clears the hold reason, close code
        // and completion details before setting "In Progress", so values left from an earlier hold
        // or close are not carried forward. From PreHold or PreClose the status is left unchanged
        // and only the topmost popup is popped.
        if (_taskViewModel.Status != "PreHold" && _taskViewModel.Status != "PreClose")
        {
          _taskViewModel.HoldReason = string.Empty;
          _taskViewModel.CloseCode = string.Empty;
          _taskViewModel.CompletionDetails = string.Empty;
          _taskViewModel.Status = "In Progress";
          return;
        }

        // Queues the pop on the main thread; nothing runs after the await, so
        // ConfigureAwait(false) has no effect on later code.
        Device.BeginInvokeOnMainThread(async () =>
        {
          await PopupNavigation.Instance.PopAsync().ConfigureAwait(false);
        });
      };

      _hold = new StatusItem
      {
        Source = Task.StatusImage("On Hold",
          (Color) Application.Current.Resources["Secondary"],
          (Color) Application.Current.Resources["Primary"]),
        Label = AppResources.OnHold
      };
      // On Hold and Closed set the intermediate values PreHold and PreClose, not "On Hold" or
      // "Closed"; SetStatus styles these as states of their own.
      _hold.OnItemTapped += (e, p) => _taskViewModel.Status = "PreHold";

      _closed = new StatusItem
      {
        Source = Task.StatusImage("Closed",
          (Color) Application.Current.Resources["Secondary"],
          (Color) Application.Current.Resources["Primary"]),
        Label = AppResources.Closed
      };
      _closed.OnItemTapped += (e, p) => _taskViewModel.Status = "PreClose";

      var separatorLine = new BoxView
      {
        HeightRequest = .5,
        Color = (Color) Application.Current.Resources["LineColor"],
        HorizontalOptions = LayoutOptions.FillAndExpand
      };

      var stackLayout = new StackLayout
      {
        Children =
        {
          _acknowledged,
          _progress,
          _hold,
          _closed,
          separatorLine
        },
        BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"],
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        Spacing = 1 ,
        Margin = Device.RuntimePlatform == "iOS"
                            ? new Thickness(0, 80, 0, 0)
                            : new Thickness(0, 40, 0, 0)
      };
      // Replaces the FillAndExpand options set in the initializer, so on tablets the stack is
      // centred both ways while other idioms keep filling the space.
      stackLayout.HorizontalOptions = Device.Idiom == TargetIdiom.Tablet
        ? LayoutOptions.Center
        : LayoutOptions.FillAndExpand;
      stackLayout.VerticalOptions = Device.Idiom == TargetIdiom.Tablet
        ? LayoutOptions.Center
        : LayoutOptions.FillAndExpand;

      // The scroll view repeats the stack's top margin, so the rows start 160 units down on iOS
      // (80 + 80) and 80 elsewhere (40 + 40).
      var scroll = new ScrollView
      {
        Margin = Device.RuntimePlatform == "iOS"
                  ? new Thickness(0, 80, 0, 0)
                  : new Thickness(0, 40, 0, 0),
        Content = stackLayout
      };

      IsAnimationEnabled = false;
      // Tapping outside the rows dismisses the popup without changing the status.
      CloseWhenBackgroundIsClicked = true;
      Content = scroll;

      // Must run after all four rows exist, since each state method sets properties on every row
      // field.
      SetStatus();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Matching is exact and case-sensitive; any other value, including null or an empty string,
    /// falls through to New. In most states Secondary marks the current row, ScreenBackground marks
    /// enabled choices and LineColor marks disabled ones.
    /// </summary>
    private void SetStatus()
    {
      switch (_taskViewModel.Status)
      {
        case "Acknowledged":
					Acknowledged();
          break;
        case "In Progress":
          InProgress();
          break;
        case "On Hold":
          OnHold();
          break;
        case "PreHold":
          PreHold();
          break;
        case "Closed":
          Closed();
          break;
        case "PreClose":
          PreClose();
          break;
        default:
          New();
          break;
      }
    }

    /// <summary>
    /// Only Acknowledged can be chosen.
    /// </summary>
    private void New()
    {
      _acknowledged.IsEnabled = true;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _progress.IsEnabled = false;
      _progress.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _hold.IsEnabled = false;
      _hold.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _closed.IsEnabled = false;
      _closed.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
    }

    /// <summary>
    /// Only In Progress can be chosen.
    /// </summary>
    private void Acknowledged()
    {
      _acknowledged.IsEnabled = false;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

      _progress.IsEnabled = true;
      _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _hold.IsEnabled = false;
      _hold.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _closed.IsEnabled = false;
      _closed.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
    }

    /// <summary>
    /// Hold or close are offered; tapping them yields PreHold or PreClose.
    /// </summary>
    private void InProgress()
    {
      _acknowledged.IsEnabled = false;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _progress.IsEnabled = false;
      _progress.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

      _hold.IsEnabled = true;
      _hold.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _closed.IsEnabled = true;
      _closed.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
    }

    /// <summary>
    /// Only In Progress is enabled, and tapping it clears HoldReason and the other fields, because
    /// "On Hold" is not one of the two statuses the handler exempts.
    /// </summary>
    private void OnHold()
    {
      _acknowledged.IsEnabled = false;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _progress.IsEnabled = true;
      _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _hold.IsEnabled = false;
      _hold.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

      _closed.IsEnabled = false;
      _closed.BackgroundColor = (Color)Application.Current.Resources["LineColor"];
    }

    /// <summary>
    /// Both In Progress and Closed are enabled; tapping In Progress here keeps PreHold and only
    /// closes the popup.
    /// </summary>
    private void PreHold()
    {
      _acknowledged.IsEnabled = false;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _progress.IsEnabled = true;
      _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _hold.IsEnabled = false;
      _hold.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

      _closed.IsEnabled = true;
      _closed.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];
    }

    /// <summary>
    /// In Progress stays enabled though shaded with LineColor, so a tap from Closed still clears
    /// the three fields and sets "In Progress".
    /// </summary>
    private void Closed()
    {
      _acknowledged.IsEnabled = false;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _progress.IsEnabled = true;
      _progress.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _hold.IsEnabled = false;
      _hold.BackgroundColor = (Color)Application.Current.Resources["LineColor"];

      _closed.IsEnabled = false;
      _closed.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
    }

    /// <summary>
    /// In Progress and On Hold are enabled, so a pending close can be switched to PreHold or left
    /// by popping.
    /// </summary>
    private void PreClose()
    {
      _acknowledged.IsEnabled = false;
      _acknowledged.BackgroundColor = (Color)Application.Current.Resources["Secondary"];

      _progress.IsEnabled = true;
      _progress.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _hold.IsEnabled = true;
      _hold.BackgroundColor = (Color)Application.Current.Resources["ScreenBackground"];

      _closed.IsEnabled = false;
      _closed.BackgroundColor = (Color)Application.Current.Resources["Secondary"];
    }
    #endregion
  }
}
