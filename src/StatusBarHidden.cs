/*
 * On enable, maps two serialized style choices to ApplicationChrome states, one for the status bar
 * and one for the navigation bar.
 */
using UnityEngine;

public class StatusBarHidden : ScriptableObject
{
  // 表示するバー
  enum Style
  {
    /// <summary>
    /// Default is the only value with no matching state; choosing it leaves the current bar state
    /// unchanged.
    /// </summary>
    Default, Hidden, Transparent, Visible, VisibleOverContent, Unknown
  }

  // ステータスバー
  [SerializeField] Style statusBar;
  
  // ホームバー
  [SerializeField] Style navigationBar;

  /// <summary>
  /// OnEnable runs when this asset loads, so the settings apply without an explicit call.
  /// </summary>
  void OnEnable()
  {
　　Debug.Log("LoadingPanelController::EnableLoadingIconOnly()"); 

    switch( statusBar )
    {
      case Style.Visible:
        ApplicationChrome.statusBarState = ApplicationChrome.States.Visible;
        break;

      case Style.Transparent:
        // Transparent maps to the translucent-over-content state; the names differ between the two
        // enums.
        ApplicationChrome.statusBarState = ApplicationChrome.States.TranslucentOverContent;
        break;

      case Style.VisibleOverContent:
        ApplicationChrome.statusBarState = ApplicationChrome.States.VisibleOverContent;
        break;

      case Style.Hidden:
        ApplicationChrome.statusBarState = ApplicationChrome.States.Hidden;
        break;

      case Style.Unknown:
        ApplicationChrome.statusBarState = ApplicationChrome.States.Unknown;
        break;

      // Default, and any other value, skips the assignment.
      default:
        break;
    }

    // Same mapping, applied independently to the navigation bar.
    switch( navigationBar )
    {
      case Style.Visible:
        ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;
        break;

      case Style.Transparent:
        ApplicationChrome.navigationBarState = ApplicationChrome.States.TranslucentOverContent;
        break;

      case Style.VisibleOverContent:
        ApplicationChrome.navigationBarState = ApplicationChrome.States.VisibleOverContent;
        break;

      case Style.Hidden:
        ApplicationChrome.navigationBarState = ApplicationChrome.States.Hidden;
        break;

      case Style.Unknown:
        ApplicationChrome.navigationBarState = ApplicationChrome.States.Unknown;
        break;

      default:
        break;
    }
  }
}
