using System;

namespace Gardaria.Games.WordHub.Droid.Annotations
{
   #region Read/WriteAccessFlags

   /// <summary>
   /// Flags describing how a method treats a collection argument.
   /// </summary>
   [Flags]
   public enum CollectionAccessType
   {
      None = 0,

      /// <summary>
      /// Method only reads content of value, does not modifies it (query methods)
      /// </summary>
      Read = 1,

      /// <summary>
      /// Method initializes elements of value, works with elements (adds, removes, update them)
      /// </summary>
      ModifyExistingContent = 2,

      /// <summary>
      /// Method initializes value, initialize value
      /// </summary>
      UpdatedContent = ModifyExistingContent | 4,
   }

   #endregion

   #region Assertion

   /// <summary>
   /// Specifies assertion type. If the assertion method argument fulfils the condition,
   /// then execution continues. Otherwise, execution is assumed to be halted
   /// </summary>
   public enum AssertionConditionType
   {
      /// <summary>
      /// Marked parameter should be evaluated to true
      /// </summary>
      IS_TRUE = 0,

      /// <summary>
      /// Marked parameter should be evaluated to false
      /// </summary>
      IS_FALSE = 1,

      /// <summary>
      /// Marked parameter should be evaluated to null value
      /// </summary>
      IS_NULL = 2,

      /// <summary>
      /// Marked parameter should be evaluated to not null value
      /// </summary>
      IS_NOT_NULL = 3,
   }

   #endregion

   #region Creation

   /// <summary>
   /// Flags saying in what ways a symbol is used implicitly. Default combines Access, Assign and
   /// fixed-signature instantiation, giving 7.
   /// </summary>
   [Flags]
   public enum ImplicitUseKindFlags
   {
      Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

      Access = 1,

      Assign = 2,

      InstantiatedWithFixedConstructorSignature = 4,

      InstantiatedNoFixedConstructorSignature = 8,
   }

   [Flags]
   public enum ImplicitUseTargetFlags
   {
      /// <summary>
      /// Only the marked entity itself counts as used, not its members.
      /// </summary>
      Default = Itself,

      Itself = 1,

      /// <summary>
      /// Members of entity marked with attribute are considered used
      /// </summary>
      Members = 2,

      WithMembers = Itself | Members
   }

   #endregion
}
