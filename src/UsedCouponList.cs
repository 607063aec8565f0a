/*
 * Declares an empty serializable type with no members.
 */
using System;

[Serializable]
public class UsedCouponList {
}
