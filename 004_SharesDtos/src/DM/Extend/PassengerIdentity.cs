/*
 * Holds a passenger's real-name identity fields. Setting Surname, GivenName, BirthDate,
 * Nationality, IssuingCountry or ExpireDate stores the value and then raises OnChange. The event
 * fires even when the new value equals the old one. MiddleName is a plain auto-property and raises
 * nothing.
 */
using System;
using Shares.Dtos.DM;

namespace Shares.Dtos.DM.Extend
{
    /// <summary>
    /// 实名乘机人身份
    /// </summary>
    public class PassengerIdentity
    {
        private string surname = "";
        /// <summary>
        /// 姓
        /// </summary>
        public string Surname
        {
            get => this.surname;
            set
            {
                this.surname = value;
                // Runs after the field is assigned, so handlers read the new value.
                this.NotifyStateChanged();
            }
        }

        private string givenName = "";
        /// <summary>
        /// 名
        /// </summary>
        public string GivenName
        {
            get => this.givenName;
            set
            {
                this.givenName = value;
                this.NotifyStateChanged();
            }
        }

        /// <summary>
        /// 中间名
        /// </summary>
        public string? MiddleName { get; set; } = "";

        private DateOnly birthday;
        /// <summary>
        /// 出生日期
        /// </summary>
        public DateOnly BirthDate
        {
            get => this.birthday;
            set
            {
                this.birthday = value;
                this.NotifyStateChanged();
            }
        }
        
        /// <summary>
        /// Has no initializer, so Nationality reads null until it is set. Surname and GivenName
        /// start as "".
        /// </summary>
        private string nationality;
        /// <summary>
        /// 国籍
        /// </summary>
        public string? Nationality
        {
            get => this.nationality;
            set
            {

                this.nationality = value;
                this.NotifyStateChanged();
            }
        }
        
        private string issuingCountry;
        /// <summary>
        /// 证件发行国家
        /// </summary>
        public string? IssuingCountry
        {
            get => this.issuingCountry;
            set
            {

                this.issuingCountry = value;
                this.NotifyStateChanged();
            }
        }
        /// <summary>
        /// Null means no expiry date has been set.
        /// </summary>
        private DateOnly? expireDate;
        /// <summary>
        /// 证件到期日期
        /// </summary>
        public DateOnly? ExpireDate
        {
            get => this.expireDate;
            set
            {

                this.expireDate = value;
                this.NotifyStateChanged();
            }
        }


        /// <summary>
        /// Parameterless, so subscribers learn only that something changed, not which field.
        /// </summary>
        public event Action OnChange;

        /// <summary>
        /// The null-conditional call makes a change with no subscribers a no-op.
        /// </summary>
        private void NotifyStateChanged() => OnChange?.Invoke();
    }
}
