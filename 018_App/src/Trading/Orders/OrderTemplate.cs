using System;
namespace Trading.Orders { public class OrderTemplate : ICloneable {
 
 public object Clone()
 {
 // Copies the four indices and the tolerance, so the clone's fields can change without touching
 // this template.
 OrderTemplate newVar = new OrderTemplate();
 newVar.FirstIndex = FirstIndex;
 newVar.SecondIndex = SecondIndex;
 newVar.ThirdIndex = ThirdIndex;
 newVar.FourthIndex = FourthIndex;
 newVar.Tolerance = Tolerance;
 return newVar;
 }

 /// <summary>
 /// Every index starts at -1 and the tolerance at -1, until a caller assigns them.
 /// </summary>
 public int FirstIndex = -1;
 public int SecondIndex = -1;
 public int ThirdIndex = -1;
 public int FourthIndex = -1;
 public double Tolerance = -1d;

 public OrderTemplate()
 { }
}
}
