/*
 * Holds getter and setter delegates for one property of an owner type, plus a flag telling whether
 * the property lacks a public setter. The date subclass wraps these delegates so callers work in
 * local time for a time-zone token, while the property itself holds UTC.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using Infragistics.Controls.Schedules;

namespace Infragistics.Controls.Schedules
{
    internal class GetSetPropertyHelper<TOwner, TProperty> where TOwner : class
    {
        internal Action<TOwner, TProperty> Setter;
        internal Func<TOwner, TProperty> Getter;
        internal bool IsSetterReadOnly = false;

        public GetSetPropertyHelper(string propertyName)
        {
            var sp = Infragistics.GetSetHelper.Get<TOwner, TProperty>(propertyName);

            var propInfo = typeof(TOwner).GetProperty(propertyName,
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);

            this.Setter = sp.Setter;
            this.Getter = sp.Getter;
            // GetSetMethod with no argument returns only a public set accessor, so a private or
            // missing setter marks the property read-only; a property that is not found at all
            // leaves the flag false.
            this.IsSetterReadOnly = propInfo != null && propInfo.GetSetMethod() == null;
        }

        public GetSetPropertyHelper(Func<TOwner, TProperty> getter, Action<TOwner, TProperty> setter, bool isReadOnlySetter)
        {
            this.Setter = setter;
            this.Getter = getter;
            this.IsSetterReadOnly = isReadOnlySetter;
        }
    }

    internal class GetSetDatePropertyHelper<TOwner> : GetSetPropertyHelper<TOwner, DateTime?> where TOwner : class
    {
        public GetSetDatePropertyHelper(string propertyName)
            : base(propertyName)
        {
        }

        public GetSetDatePropertyHelper(Func<TOwner, DateTime?> getter, Action<TOwner, DateTime?> setter, bool isReadOnlySetter)
			: base(getter, setter, isReadOnlySetter) 
		{
		}

        public DateTime? GetUtcAsLocal(TOwner owner, TimeZoneToken token)
        {
            DateTime? val = this.Getter(owner);
            if (val != null)
                val = ScheduleUtilities.ConvertFromUtc(token, val.GetValueOrDefault());
            return val;
        }

        public void SetLocalAsUtc(TOwner owner, TimeZoneToken token, DateTime? newValue, bool allowNonPublic)
        {
            // The read-only flag is enforced only for public callers; passing allowNonPublic skips
            // the check and writes through the setter delegate anyway.
            if (!allowNonPublic && this.IsSetterReadOnly)
                throw new InvalidOperationException();

            // Null is passed through unchanged and skips time-zone conversion.
            if (newValue != null)
                newValue = ScheduleUtilities.ConvertToUtc(token, newValue.GetValueOrDefault());
            this.Setter(owner, newValue);
        }
    }
}
