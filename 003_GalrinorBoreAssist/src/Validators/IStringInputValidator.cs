/*
 * Decides whether a given input string passes validation.
 */
namespace Galrinor.BoreAssist.Validators
{
  public interface IStringInputValidator
  {
    bool IsValid(string inputvalue);
  }
}
