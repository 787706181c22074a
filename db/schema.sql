-- The attendance database: PostgreSQL stands in for the Access or network database.
-- Idempotent: it creates what is missing and never drops data.
set client_min_messages = warning;
create table if not exists kOvertimeParameter (
    AutoExtend smallint, ExtendStart integer, SpanMinutes1 integer, ToDays1 numeric, MinMinutes integer,
    AutoHoliday smallint, SpanMinutes2 integer, ToDays2 numeric, MaxDays numeric, LaterHours1 integer, LaterHours2 integer);
create table if not exists kSystemParameter (
    OnDutyEarly integer, OffDutyLater integer, SignOffset integer, LaterAllow integer, LaterAbsent integer,
    EarlyAllow integer, EarlyAbsent integer, WeekClass varchar(7), CheckOutDay integer);
create table if not exists kClass (
    Symbolic varchar(10) not null primary key, cName varchar(50) not null,
    T1Start varchar(5) not null, T1End varchar(5) not null, T1Rest integer not null, T1Day numeric not null,
    T2Start varchar(5) not null, T2End varchar(5) not null, T2Rest integer not null, T2Day numeric not null,
    IsDefaultClass boolean not null);
create table if not exists kLineAttend (Account bigint not null, MyDate timestamp not null, Class varchar(10) not null);
create table if not exists kHoliday (HolidayDate timestamp not null, IsHoliday integer not null);
create or replace function cdate(text) returns date as 'select $1::date' language sql immutable;
create schema if not exists dbo;
create or replace function dbo.cdate(text) returns date as 'select $1::date' language sql immutable;
