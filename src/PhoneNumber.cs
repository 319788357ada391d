/*
 * Value object for a recipient number with an optional country code and a local flag. Equality
 * compares only the number and the country code, treating null as empty, and ignores IsLocal.
 * Implicit conversions and ToString join the code directly before the number. Serialize and
 * Deserialize round-trip all three fields in pipe-separated form.
 */
using System.Collections.Generic;
using Volo.Abp.Domain.Values;
using System;

namespace EvviRel.WhatsApp;

public class PhoneNumber : ValueObject
{
    public string Number { get; internal set; } = null!;
    public string? CountryCode { get; internal set; }
    public bool IsLocal { get; internal set; } = true;

    private PhoneNumber()
    {
    }

    internal PhoneNumber(string number, string? countryCode = null, bool isLocal = false)
    {
        Number = number;
        CountryCode = countryCode;
        IsLocal = isLocal;
    }

    /// <summary>
    /// Both this overload and the two-argument one get IsLocal false from the constructor default.
    /// The true initializer only survives the private constructor.
    /// </summary>
    public static PhoneNumber Create(string number) => new(number);

    public static PhoneNumber Create(string number, string countryCode) => new(number, countryCode);

    public static PhoneNumber Create(string number, string countryCode, bool isLocal)
        => new(number, countryCode, isLocal);

    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return Number;
        yield return CountryCode ?? string.Empty;
    }

    public static implicit operator string(PhoneNumber phoneNumber)
        => (phoneNumber.CountryCode ?? string.Empty) + phoneNumber.Number;

    public static implicit operator PhoneNumber(string phoneNumber) => Create(phoneNumber);

    public override string ToString()
        => (CountryCode ?? string.Empty) + Number;

    public string Serialize()
    {
        return $"{CountryCode}|{Number}|{IsLocal}";
    }

    public static PhoneNumber Deserialize(string value)
    {
        var parts = value.Split('|');
        // Expects exactly "code|number|flag". A null country code serializes as empty and comes
        // back as "", which is still equal by atomic values.
        return new PhoneNumber(parts[1], parts[0], bool.Parse(parts[2]));
    }
}
