/*
 * Holds one fill-level table row: ID, height, volume, filled amount, pressure difference, current.
 */
namespace IXRIRIO.Trovis5006_TV4
{
  public class CFillLevelDataRow
  {
    public string itemID {get;set;}
    public double height {get;set;}
    public double capacity {get;set;}
    public double fillingCapacity {get;set;}
    public double dp100 {get;set;}
    public double current {get;set;}
  };
}
