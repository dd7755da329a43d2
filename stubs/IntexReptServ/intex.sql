-- Stand-in for the ERP's Oracle database: the tables with the columns that the label screen's queries read
-- (text as stored, numbers as double precision as Oracle prints them) and the Oracle functions that they call.
CREATE TABLE vaart (vaaart text, vaakurzbez text, vaabez text, vaabrtvon double precision, vaabrtbis double precision, vaamebrt text);
CREATE TABLE vafarben (vafart text, vaffarbe text, vafdess text);
CREATE TABLE wastamm (wamandant text, waart text, wabez text, wafbrtu double precision, wafbrtl double precision,
  wafgrqm double precision, wafgrlfd double precision, wafbem text, wabind text, walohna text, waliefnr text, waneud double precision);
CREATE TABLE liefdat (lsmandant text, lsliefnr text, lsname1 text);
CREATE TABLE stueli (stuelisapd text, stuelidaten text, stuelisasb text);
CREATE TABLE txtind (txtimandant text, txtipind text, txtitxtart text, txtisind text);
CREATE TABLE txtkon (txtkmandant text, txtkpind text, txtktext text);

CREATE FUNCTION to_number(text) RETURNS double precision AS $$ SELECT $1::double precision $$ LANGUAGE sql IMMUTABLE;

CREATE FUNCTION nvl(anycompatible, anycompatible) RETURNS anycompatible AS $$ SELECT coalesce($1, $2) $$ LANGUAGE sql IMMUTABLE;

-- DECODE(expr, search1, result1, ..., [default]): NULL matches NULL, as in Oracle.
CREATE FUNCTION decode(expr text, VARIADIC pairs text[]) RETURNS text AS $$
BEGIN
  FOR i IN 1 .. array_length(pairs, 1) - 1 BY 2 LOOP
    IF expr IS NOT DISTINCT FROM pairs[i] THEN
      RETURN pairs[i + 1];
    END IF;
  END LOOP;
  RETURN CASE WHEN array_length(pairs, 1) % 2 = 1 THEN pairs[array_length(pairs, 1)] END;
END $$ LANGUAGE plpgsql IMMUTABLE;

-- AGG and STRAGG join their values with commas; as window functions they join the frame's values.
CREATE FUNCTION comma_join(text, text) RETURNS text AS $$ SELECT $1 || ',' || $2 $$ LANGUAGE sql IMMUTABLE STRICT;
CREATE AGGREGATE agg(text) (SFUNC = comma_join, STYPE = text);
CREATE AGGREGATE stragg(text) (SFUNC = comma_join, STYPE = text);
