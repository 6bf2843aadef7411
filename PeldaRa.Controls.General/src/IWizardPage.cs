/*
 * A contract requiring parameterless Init and Exit methods on every implementer.
 */
namespace PeldaRa.Controls.General {
  public interface IWizardPage {
    void Init();
    void Exit();
  }
}
