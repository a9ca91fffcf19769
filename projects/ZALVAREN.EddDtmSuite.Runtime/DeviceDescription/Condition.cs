/*
 * Holds one condition as a property name paired with an expression string, both written as XML
 * attributes, and compares two conditions by value rather than by reference.
 */
using System.Xml.Serialization;

namespace ZALVAREN.EddDtmSuite.Runtime.DeviceDescription
{
   /// <summary>
   /// Summary description for Condition.
   /// </summary>
   public class Condition
   {    
        #region private

        private string propertyName;
        private string expressionString;

       #endregion
       #region public
       [XmlAttribute] public string PropertyName { get {return propertyName;} set {propertyName = value;} }
       [XmlAttribute] public string ExpressionString  { get {return expressionString;} set {expressionString = value;} }
       #endregion
       #region ctor/dtor
       public Condition()
       {
            // Both strings start empty rather than null, so two fresh conditions compare equal.
            propertyName = string.Empty;
            expressionString = string.Empty;
       }
       #endregion
       #region methods

       /// <summary>
       /// Equal only when both strings match exactly, case included; obj must not be null.
       /// </summary>
       public bool CompareTo(Condition obj)
       {
            if (this.propertyName!=obj.PropertyName) return false;
            if (expressionString != obj.expressionString) return false;
            return true;
       }

  		#endregion
  }
}
