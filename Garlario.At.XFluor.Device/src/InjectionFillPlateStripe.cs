namespace Garlario.At.XFluor.Device
{
  /// <summary>
  /// Panel of a dispense (fill plate) stripe: the same injector settings as an injection.
  /// </summary>
  public class InjectionFillPlateStripe : InjectionStripe
  {
    public InjectionFillPlateStripe()
    {
      Name = "InjectionFillPlateStripe";
    }
  }
}
