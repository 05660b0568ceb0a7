-- Stand-in for the database package csingp_api_pkg, for PostgreSQL: its four procedures and the tables they fill.
CREATE TABLE csingp (iddalrazo serial PRIMARY KEY, idexterno text NOT NULL UNIQUE CHECK (idexterno <> ''),
    fecha timestamp DEFAULT now());
CREATE TABLE bono (idbono serial PRIMARY KEY, iddalrazo int REFERENCES csingp, datos jsonb);
CREATE TABLE csingpmat (idmat serial PRIMARY KEY, iddalrazo int REFERENCES csingp, datos jsonb);
CREATE TABLE csingpmatlote (idlote serial PRIMARY KEY, iddalrazo int REFERENCES csingp,
    idmat int REFERENCES csingpmat, datos jsonb);
CREATE SCHEMA csingp_api_pkg;

CREATE PROCEDURE csingp_api_pkg.csingp_insertar(text, OUT aiddalrazo text, OUT atipoevento text,
    OUT atipooperacion timestamp, OUT aerror text) LANGUAGE plpgsql AS $$
BEGIN
    SELECT iddalrazo, 'M', fecha INTO aiddalrazo, atipoevento, atipooperacion FROM csingp WHERE idexterno = $1;
    IF NOT FOUND THEN
        INSERT INTO csingp (idexterno) VALUES ($1) RETURNING iddalrazo, 'A', fecha
            INTO aiddalrazo, atipoevento, atipooperacion;
    END IF;
EXCEPTION WHEN OTHERS THEN aerror := SQLERRM;
END $$;

CREATE PROCEDURE csingp_api_pkg.bono_insertar(text, text, text, text, text, text, timestamptz, timestamptz,
    timestamptz, numeric, numeric, numeric, text, text, text, int, int, text, text, text, text, text, text, text,
    text, text, text, text, text, text, OUT aidbono int, OUT aerror text) LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO bono (iddalrazo, datos) VALUES ($1::int, jsonb_build_array($2, $3, $4, $5, $6, $7, $8, $9, $10,
        $11, $12, $13, $14, $15, $16, $17, $18, $19, $20, $21, $22, $23, $24, $25, $26, $27, $28, $29, $30))
        RETURNING idbono INTO aidbono;
EXCEPTION WHEN OTHERS THEN aerror := SQLERRM;
END $$;

CREATE PROCEDURE csingp_api_pkg.csingpmat_insertar(text, text, int, timestamptz, text, text, text, int, int, text,
    text, numeric, numeric, int, OUT aidmat int, OUT aerror text) LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO csingpmat (iddalrazo, datos) VALUES ($1::int, jsonb_build_array($2, $3, $4, $5, $6, $7, $8, $9,
        $10, $11, $12, $13, $14)) RETURNING idmat INTO aidmat;
EXCEPTION WHEN OTHERS THEN aerror := SQLERRM;
END $$;

CREATE PROCEDURE csingp_api_pkg.csingpmatlote_insertar(text, int, text, text, numeric, numeric, OUT aidmat int,
    OUT aerror text) LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO csingpmatlote (iddalrazo, idmat, datos) VALUES ($1::int, $2, jsonb_build_array($3, $4, $5, $6))
        RETURNING idlote INTO aidmat;
EXCEPTION WHEN OTHERS THEN aerror := SQLERRM;
END $$;
