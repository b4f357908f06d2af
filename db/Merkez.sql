-- Central database: users (TMK00000), parameters (TMP00000) and Parametre.
create table TMK00000 (
    TMK00209 bigint identity(1,1) primary key,
    TMK07692 nvarchar(50) not null unique,
    TMK01560 nvarchar(500),
    TMK00460 nvarchar(500),
    TMK01054 nvarchar(100),
    TMK01556 nvarchar(100),
    TMK02184 nvarchar(100),
    TMK01537 nvarchar(max)
);

create table TMP00000 (
    TMP01607 nvarchar(50) not null,
    TMP00597 nvarchar(100) not null,
    TMP02204 nvarchar(200),
    TMP03724 nvarchar(20),
    TMP05585 nvarchar(max),
    TMP07935 float,
    TMP10493 datetime,
    primary key (TMP01607, TMP00597)
);

create table Parametre (
    Modul nvarchar(50) not null,
    Kod nvarchar(100) not null,
    Baslik nvarchar(200),
    VeriTipi nvarchar(20),
    MetinDeger nvarchar(500),
    SayisalDeger float,
    TarihSaatDeger datetime,
    primary key (Modul, Kod)
);
