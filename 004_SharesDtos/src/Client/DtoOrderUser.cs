/*
 * Describes a traveler who can be booked: identity and phone, the organizations they belong to,
 * and optional booking controls. The nested Organization type adds nothing to DtoUserOrganization,
 * and DtoInternalUser reuses it.
 */
using System;
using System.Collections.Generic;

namespace Shares.Dtos.Client
{
    /// <summary>
    /// 可预订出行人
    /// </summary>
    public class DtoOrderUser
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Strings start empty rather than null when a JSON reply omits them.
        /// </summary>
        public string Name { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Phone { get; set; } = "";

        /// <summary>
        /// 所属组织，IsMain 为主组织
        /// </summary>
        public List<Organization> OrganizationList { get; set; } = new List<Organization>();

        /// <summary>
        /// 预订管控
        /// </summary>
        public DtoUserControl? UserControl { get; set; }

        /// <summary>
        /// 出行人所属组织
        /// </summary>
        public class Organization : DtoUserOrganization
        {
        }
    }
}
