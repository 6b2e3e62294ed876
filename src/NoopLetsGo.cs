/*
 * Let's Go button whose OnLetsGo is never raised and whose ForceLetsGo does nothing.
 */
using Lanvania.Mercury;
using System;

public class NoopLetsGo : ILetsGoButton
{
  public event Action OnLetsGo;

  public void ForceLetsGo()
  {
  }
}
